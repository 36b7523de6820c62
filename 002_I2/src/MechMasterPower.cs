/*
 * Casts the mech power through the caster. On unleash it plays a sound, spawns the activation
 * effect facing the caster's forward direction and hands it the power data; m_Caster must be set
 * on that data first, because the effect's Init reads it. ManagePowerDone halts the effect's
 * sequence and returns it to the pool.
 */
using UnityEngine;

public class MechMasterPower : Power 
{
    #region Fields

    private const string SPAWN_SOUND = "MechMaster_Appear_SFX";

    private PlayingFX m_CanonsFX;
    private MechMasterFXActivation m_FxActivate;
    private MechMasterData m_PowerData;

    #endregion

    #region Public    
    public override void Cast() 
    {
        m_PowerData = PowerUtil.GetPowerData(EPower.MECH_MASTER) as MechMasterData;
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.MECH_MASTER, this.UnleashPower, null);
    }

    public override void UnleashPower()
    {        
        base.UnleashPower();

        m_PowerData.m_Caster = mCaster;

        GameAudioManager.Instance.Play3DSoundWithParent(SPAWN_SOUND, mCaster.transform, 1.0f, 500.0f, 1.0f);
        
        m_CanonsFX = FXManager.Instance.PlayFX(m_PowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, 0f, "Power", -1f, false);
        // Looking at a point one unit along forward from the effect's own position turns it to
        // match the caster's facing.
        m_CanonsFX.transform.LookAt(mCaster.transform.forward + m_CanonsFX.transform.position);
        m_FxActivate = m_CanonsFX.gameObject.GetComponent<MechMasterFXActivation>();
        m_FxActivate.Init(m_PowerData);        
    }

    #endregion

    #region OverridePrivate
    protected override void ManagePowerDone(bool a_IsPowerCanceled) 
    {
        base.ManagePowerDone(a_IsPowerCanceled);
        
        // Stops the spawn sequence wherever it is, so ending early can skip the bot spawn and the
        // self-pooling step.
        m_FxActivate.StopAllCoroutines();
        if(m_CanonsFX != null)
        {
            m_CanonsFX.Stop();
            m_CanonsFX.AddToPool();
            m_CanonsFX = null;
        }
        OnPowerDone();
    }

    #endregion
}
