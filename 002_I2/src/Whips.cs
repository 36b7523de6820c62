/*
 * Captures the combat's enemy list in Initialize and places a whip FX on each enemy, parented so
 * it follows them. Update advances a timer; after 2 seconds CheckOnHit places an outcome FX on
 * each enemy and raises OnHitEnemy once. The timer is armed only if enemies existed at Initialize,
 * and ResetTimer disarms it, so one Initialize gives at most one hit. OnPowerDone pools this
 * object and every FX it spawned.
 */
using FrimaEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Whips : MonoBehaviour
{
    public Action OnHitEnemy;

    private WhiplashData mData;

    private List<CharacterController> mEnemyList;

    private List<GameObject> mWhipList;
    private List<GameObject> mFloorGlowList;

    private float mHitTimer;
    private bool mIsTimerValid;

    public void Initialize(WhiplashPower aPower)
    {
        mData = PowerUtil.GetPowerData(EPower.WHIPLASH) as WhiplashData;

        mEnemyList = MonoSingleton<CombatManager>.Instance.GetEnemyList();

        mWhipList = new List<GameObject>();
        mFloorGlowList = new List<GameObject>();

        ResetTimer();
        // With no enemies the timer never arms, so OnHitEnemy is never raised for this cast.
        if (mEnemyList.Count > 0)
        {
            mIsTimerValid = true;
        }
    }

    public void SpawnWhips()
    {
        //whips on enemy
        for (int i = 0; i < mEnemyList.Count; i++)
        {
            GameObject aWhipsOnEnemyGO = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WhiplashFX, mEnemyList[i].transform.position, Vector3.zero, 0.0f, "Power").gameObject;
            mWhipList.Add(aWhipsOnEnemyGO);

            aWhipsOnEnemyGO.transform.SetParent(mEnemyList[i].transform);
        }
    }

    public void OnPowerDone()
    {
        // Pooling covers this object and both FX lists; the enemy list is only a reference from
        // CombatManager and is not pooled.
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");

        for (int i = 0; i < mWhipList.Count; i++)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(mWhipList[i], "Power");
        }
        for (int i = 0; i < mFloorGlowList.Count; i++)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(mFloorGlowList[i], "Power");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (mIsTimerValid)
        {
            mHitTimer += Time.deltaTime;
            CheckOnHit();
        }
    }

    void CheckOnHit()
    {
        if (mHitTimer >= 2.0f)
        {
            // ResetTimer also clears mIsTimerValid, so Update stops ticking and this block runs
            // only once.
            ResetTimer();
            //--Display HitFXwhips / at the place of the wisps
            for (int i = 0; i < mEnemyList.Count; i++)
            {
                GameObject aWhipsOutcomGO = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WhiplashOutcomFX, mEnemyList[i].transform.position, Vector3.zero, 0.0f, "Power").gameObject;
                mFloorGlowList.Add(aWhipsOutcomGO);                

                aWhipsOutcomGO.transform.SetParent(mEnemyList[i].transform);
            }
            // Raised without a null check, so a handler must be attached before the timer fires.
            OnHitEnemy();
        }
    }

    void ResetTimer()
    {
        mIsTimerValid = false;
        mHitTimer = 0f;
    }
}
