/*
 * Runs a repeating eagle strike. Cast loads the SoaringEagleData, applies it and has the caster
 * play the cast, with UnleashPower as the callback. UnleashPower plays the activation sound and an
 * FX parented to the caster, builds one HitData, then starts HitEnenemy. Every m_AttackCoolDown
 * seconds, HitEnenemy picks a random enemy, spawns the target and eagle FX, and applies the shared
 * HitData ANIM_TIMING seconds later. The loop has no exit of its own; ManagePowerDone ends it with
 * StopAllCoroutines before calling OnPowerDone.
 */
using FrimaEngine;
using UnityEngine;

public class SoaringEaglePower : Power
{
    private const float ANIM_TIMING = 1.1f;
    private const float WAIT_FOR_DAMAGE_TIME = 0.5f;
    private const float TARGET_LIFETIME = 1f;
    private const float TARGET_FADETIME = 1f;
    private const float EAGLE_LIFETIME = 3f;
    private const float EAGLE_FADETIME = 1f;

    private CharacterController m_Target;
    private HitData m_HitData;
    private Transform m_FXParent;
    private bool m_Atcivated;

    private SoaringEagleData m_PowerData;

    public SoaringEaglePower()
    {

    }

    public override void Cast()
    {
        m_Atcivated = false;
        // Stored so UnleashPower, CreateHitData and both coroutines can read the typed fields.
        m_PowerData = PowerUtil.GetPowerData(EPower.SOARING_EAGLE) as SoaringEagleData;  
        SetPowerData(m_PowerData);
        mCaster.CastPower(EPower.SOARING_EAGLE, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_ActivationSoundName, mCaster.transform, 1, 500f, 1f);

        // The FX lives for the power duration plus the particle fade time, with the plain duration
        // as the last argument. Parenting it to the caster makes it follow the caster.
        GameObject activationFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, FXManager.POOL_NAME_POWER, GetDuration()).gameObject;
        activationFX.transform.parent = mCaster.transform;

        // Damage is computed once here, so every strike in this cast deals the same amount, based
        // on the stats at unleash time.
        CreateHitData();

        m_Atcivated = true;

        StartCoroutine(HitEnenemy());
    }

    private void GetTarget()
    {
        m_Target = CombatEnemyUtil.GetRandomEnemy();
    }

    private void ApplyDamage()
    {
        m_Target.ReceiveHit(m_HitData);
    }

    private System.Collections.IEnumerator HitEnenemy()
    {
        while(true)
        {
            // The cooldown comes before the first pick, so the first strike lands m_AttackCoolDown
            // plus ANIM_TIMING seconds after unleash.
            yield return new WaitForSeconds(m_PowerData.m_AttackCoolDown);

            GetTarget();

            // When no enemy is found, this round is skipped and the loop waits another cooldown.
            if(m_Target != null)
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_ActivationSoundName, mCaster.transform, 1, 500f, 1f);

                // The FX coroutine runs alongside this loop, while the damage below waits
                // ANIM_TIMING so it lands with the eagle.
                StartCoroutine(SpawnTargetThenEagleFX());

                yield return new WaitForSeconds(ANIM_TIMING);

                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_HitSoundName, m_Target.transform, 1, 500f, 1f);
                
                ApplyDamage();
            }
        } 
    }

    private void CreateHitData()
    {
        m_HitData = new HitData(GetDamage(m_PowerData.m_FlatBaseDamage, m_PowerData.m_AttackPowerPercent), mCaster);
    }

    private System.Collections.IEnumerator SpawnTargetThenEagleFX()
    {
        m_FXParent = m_Target.GetComponent<CharacterVisualReference>().HitFXParent;

        Vector3 targetPos = m_Target.transform.position;
        // The target FX spawns 1.5 units above the target and is parented to its hit FX parent, so
        // it follows the target.
        targetPos.y += 1.5f;

        GameObject targetFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_TargetFX, targetPos, Vector3.zero, 2, FXManager.POOL_NAME_POWER, TARGET_LIFETIME).gameObject;
        targetFX.transform.parent = m_FXParent;

        yield return new WaitForSeconds(m_PowerData.m_TimeBetweenTargetAndAttack);

        Vector3 eaglePos = m_Target.transform.position;
        // The eagle FX starts 1.5 units below the target and 1 unit lower on x. It is not
        // parented, so it stays where it was spawned.
        eaglePos.y -= 1.5f;
        eaglePos.x -= 1f;

        MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_EagleFX, eaglePos, Vector3.zero, 4, FXManager.POOL_NAME_POWER, EAGLE_LIFETIME);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);

        // Needed because HitEnenemy loops forever; without this, strikes would continue after the
        // power ends.
        StopAllCoroutines();

        OnPowerDone();
    }
}
