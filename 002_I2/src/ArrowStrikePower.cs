/*
 * ArrowStrikeData holds the tuning for the arrow volley, and ArrowStrikePower plays it out. After
 * the cast, the power plays the activator FX and waits m_TimeBeforeArrowsFall seconds. It then
 * drops an arrow-rain FX on the closest enemy, or 4 units ahead of the caster when no enemy is
 * found. The rain's EffectZone gets one PoisonDamageOverTimeData carrying both the periodic hit
 * and the poison settings. ManagePowerDone stops the pending coroutine and the "Arrows_Fall"
 * sound, and returns the rain FX to the "Power" pool.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class ArrowStrikeData : PowerData {

    public RData m_ArrowStrikeActivator;
    public RData m_ArrowRain;

    public int m_HitFlatBaseDamage = 10;
    public float m_HitAttackPowerPercent = 20;
    public float m_HitFrequency = 1;
    public float m_TimeBeforeArrowsFall = 2;
    /// <summary>
    /// This is a raw chance, 0.2 by default, that is passed through PowerUtil.GetEffect with the
    /// power color before it reaches the zone.
    /// </summary>
    public float m_ChanceToApplyPoison = 0.2f;
    public int m_PoisonDotBaseDamage = 10;
    public float m_PoisonAttackPowerPercent = 10;
    public float m_PoisonFrequency = 1;
    public float m_PoisonDuration = 5;
}

public class ArrowStrikePower : Power {

    private ArrowStrikeData mTypedPowerData;
    private GameObject m_ArrowRain_FX;

    public override void Cast() {

        mTypedPowerData = PowerUtil.GetPowerData(EPower.ARROW_STRIKE) as ArrowStrikeData;
        SetPowerData( mTypedPowerData);

        mCaster.CastPower( EPower.ARROW_STRIKE, UnleashPower);
    }

    public override void UnleashPower(){
        
        base.UnleashPower();

        // The activator FX plays at the power object's position and lasts 2 seconds.
        MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ArrowStrikeActivator, transform.position, Vector3.zero, 2f);

        StartCoroutine(WaitArrowFall());

        // Sound
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Arrows_Fall");
    }

    private IEnumerator WaitArrowFall(){
        yield return new WaitForSeconds(mTypedPowerData.m_TimeBeforeArrowsFall);

        // The closest enemy is measured from the power object, not from the caster.
        CharacterController _closestEnemy = CombatEnemyUtil.GetClosestEnemy(transform.position);

        Vector3 _spawnPos;
        if (_closestEnemy != null) {
            _spawnPos = _closestEnemy.transform.position;
        } else {
            // Fallback target: 4 units along the caster's facing, measured from the power object's
            // position.
            _spawnPos = transform.position + mCaster.transform.forward * 4;
        } 

        // FX
        m_ArrowRain_FX = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ArrowRain, _spawnPos, Vector3.zero, mTypedPowerData.Duration + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", mTypedPowerData.Duration).gameObject;

        // Sound
        FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Arrows_Fall", m_ArrowRain_FX.transform.position);

        // The zone on the rain FX applies the status below for as long as it runs.
        EffectZone _arrowEffectZone = m_ArrowRain_FX.GetComponent<EffectZone>();
        PoisonDamageOverTimeData _poisonDamageOverTimeData = new PoisonDamageOverTimeData();

        // Hit
        _poisonDamageOverTimeData.HitFrequency = mTypedPowerData.m_HitFrequency;
        // Each periodic hit uses the flat base damage and the hit attack power percent.
        _poisonDamageOverTimeData.HitDamage = GetDamage( mTypedPowerData.m_HitFlatBaseDamage, mTypedPowerData.m_HitAttackPowerPercent );
        _poisonDamageOverTimeData.SoundOnHit = "ArrowStrike_SFX";
        _poisonDamageOverTimeData.m_Caster = gameObject;
        // Tells the zone which effect class to create from this data.
        _poisonDamageOverTimeData.m_StatusClass = typeof( PoisonDamageOverTimeEffect );

        // Poison
        _poisonDamageOverTimeData.m_ChanceToApplyPoison = PowerUtil.GetEffect(mTypedPowerData.m_ChanceToApplyPoison, mTypedPowerData.PowerColor);
        // Poison damage uses m_HitFlatBaseDamage as its flat part, combined with the poison attack
        // power percent.
        _poisonDamageOverTimeData.m_PoisonDamage = GetDamage(mTypedPowerData.m_HitFlatBaseDamage, mTypedPowerData.m_PoisonAttackPowerPercent);
        _poisonDamageOverTimeData.m_PoisonHitFequency = mTypedPowerData.m_PoisonFrequency;
        _poisonDamageOverTimeData.m_PoisonDuration = mTypedPowerData.m_PoisonDuration;

        _arrowEffectZone.AddStatus(_poisonDamageOverTimeData);
    }

    // Remise à zéro de la capacité.
    protected override void ManagePowerDone(bool a_IsPowerCanceled){
        base.ManagePowerDone(a_IsPowerCanceled);

        // Cancels WaitArrowFall if the power ends before the arrows have fallen.
        StopAllCoroutines();

        // Stop sound
        MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("Arrows_Fall");

        // FX
        MonoSingleton<FXManager>.Instance.AddToPool(m_ArrowRain_FX, "Power");

        OnPowerDone();
    }
}
