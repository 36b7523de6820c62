/*
 * Places the traps for the raptor bite power. Init stores the power and data and starts a
 * coroutine. The coroutine waits one second, plays the appear sound, spawns a trap FX at each of
 * the first four m_TrapsTransform entries, collects their RaptorBiteTrap components, and then
 * shows them all.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using FrimaEngine;

public class RaptorBite : MonoBehaviour {
    private const int NB_TRAPS = 4;

    public Transform[] m_TrapsTransform;

    private RaptorBitePower mPower;
    private RaptorBiteData mTypedPowerData;

    private List<RaptorBiteTrap> m_Traps;

    public void Init(RaptorBitePower aPower, RaptorBiteData aData, KnightController aCaster) {
		mPower = aPower;
		mTypedPowerData = aData;
        m_Traps = new List<RaptorBiteTrap>();

        StartCoroutine(WaitAndPutTraps());
    }

    IEnumerator WaitAndPutTraps()
    {
        yield return new WaitForSeconds(1.0f);
        
        MonoSingleton<AudioManager>.Instance.PlaySound("RaptorBite_Appear");

        for(int i = 0; i < NB_TRAPS; ++i)
        {
            // Each trap lives for the power's duration plus the particle fade time.
            // m_TrapsTransform needs at least NB_TRAPS entries.
            GameObject trapFX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_TrapFX, m_TrapsTransform[i].position, Vector3.zero, mPower.GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", mPower.GetDuration()).gameObject;
            m_Traps.Add(trapFX.GetComponent<RaptorBiteTrap>());
        }

        ShowTraps(true);
    }

    /// <summary>
    /// Acts on the traps placed so far; before WaitAndPutTraps places them it does nothing.
    /// </summary>
    public void ShowTraps(bool aShow)
    {
        for(int i = 0; i < m_Traps.Count; ++i)
        {
            m_Traps[i].ShowRaptor(aShow);
        }
    }
}
