/*
 * Spawns a prism FX at the caster, aims it at the closest target and hands damage values to its
 * moving parts. The prism stays until ManagePowerDone returns it to the FX pool and destroys this
 * component, on either a normal end or a cancel.
 */
using UnityEngine;

using FrimaEngine;

public class PrismOfClarityPower : Power {
    private PrismOfClarityData m_PowerData;
    private GameObject m_Prism;
    private GameObject m_Child;

	public override void Cast() {
        m_PowerData = PowerUtil.GetPowerData(EPower.PRISM_OF_CLARITY) as PrismOfClarityData;
        SetPowerData(m_PowerData);

        mCaster.CastPower(EPower.PRISM_OF_CLARITY, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_Prism = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_PrismFX,  mCaster.transform.position, Vector3.zero, 0.0f, "Power").gameObject;

        //get prism rainbow
        foreach(Transform child in m_Prism.transform)
        {
            // If several children are named PrismRainbow, the last one wins. The FX must have one,
            // because m_Child is used below without a check.
            if(child.gameObject.name == "PrismRainbow"){
                m_Child = child.gameObject;
            }
        }
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_ActivationSOund, mCaster.transform, 1.0f, 500f, 1.0f);

        // Enabled so that GetComponentsInChildren, which skips inactive objects by default, also
        // finds the movers under the rainbow. It is disabled again once they have their damage.
        m_Child.SetActive(true);
        
        // set new rotation from enemies or leader
        m_Prism.transform.forward = CombatEnemyUtil.GetClosestTargetDirection(mCaster);

        MoveObjUntilCollision[] mouvementScripts = m_Prism.GetComponentsInChildren<MoveObjUntilCollision>();
        foreach(MoveObjUntilCollision mouvementChild in mouvementScripts)
        {
            mouvementChild.SetDamage(m_PowerData.m_BaseFlatDamage, m_PowerData.m_AttackPowerPercent);
        }
        m_Child.SetActive(false);
    }
    
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        if(m_Prism != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_Prism, "Power");
        }

        OnPowerDone();
    }
}
