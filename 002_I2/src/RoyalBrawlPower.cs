/*
 * UnleashPower plays an appear sound, attaches the activation effect to the caster and hooks the
 * caster's enemy-hit event to spawn a hit effect on each target. It then adds or refreshes a
 * heal-over-time status on the caster. ManagePowerDone plays the disappear sound and unhooks the
 * event. Only when its flag is true does it return the activation effect to the pool early.
 */
using FrimaEngine;
using UnityEngine;

public class RoyalBrawlPower : Power
{
    private RoyalBrawlData mTypedPowerData;

    private PlayingFX m_ActivationFX;

    public override void Cast()
    {
        mTypedPowerData = PowerUtil.GetPowerData(EPower.ROYAL_BRAWL) as RoyalBrawlData;
        SetPowerData(mTypedPowerData);
        mCaster.CastPower(EPower.ROYAL_BRAWL, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("RoyalBrawl_Appear", this.mCaster.transform, 1f, 500f, 1f);
        this.m_ActivationFX = MonoSingleton<FXManager>.Instance.PlayFX(this.mTypedPowerData.m_ActivateFX, this.mCaster.transform.position, Vector3.zero, GetDuration() + this.mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration());
        this.m_ActivationFX.gameObject.transform.SetParent(this.mCaster.transform);
        // The subscription stays until ManagePowerDone removes it, so every enemy hit during the
        // power gets the hit effect.
        this.mCaster.OnHitEnemy += OnAttack;
        AddHealEffect(this.mCaster);
    }

    private void OnAttack(GameObject a_HitableObject, int a_Int)
    {
        MonoSingleton<FXManager>.Instance.PlayFX(this.mTypedPowerData.m_HitFX, a_HitableObject.transform.position, Vector3.zero, 1.5f, "Power");
    }

    private void AddHealEffect(CharacterController aCharacter)
    {
        HealEffect healEffect = aCharacter.GetComponent<HealEffect>();
        // A heal already placed by this same caster is reset rather than stacked; otherwise a new
        // heal status is requested.
        if (healEffect != null && healEffect.Caster == this.mCaster.gameObject)
        {
            healEffect.Reset();
        }
        else
        {
            healEffect = aCharacter.AddStatusEffect<HealEffect>();
            if (healEffect != null)
            {
                // Total heal is the per-tick ratio times the number of ticks. With the defaults
                // 0.02 and 1 s and a 10 s duration, that is 0.02 × 10 = 0.2.
                float num = this.mTypedPowerData.m_RegenRatio * (GetDuration() / this.mTypedPowerData.m_RegenFrequency);
                HealEffectData healEffectData = new HealEffectData(num, this.mTypedPowerData.m_RegenFrequency, this.mTypedPowerData.m_MaxHPPercent);
                healEffectData.m_Duration = GetDuration();
                // Storing the caster lets a recast recognise its own heal through
                // healEffect.Caster.
                healEffectData.m_Caster = this.mCaster.gameObject;
                healEffectData.m_StatusClass = typeof(HealEffect);
                healEffect.Init(healEffectData);
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsEndPower)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("RoyalBrawl_Disappear", this.mCaster.transform, 1f, 500f, 1f);
        base.ManagePowerDone(a_IsEndPower);
        this.mCaster.OnHitEnemy -= OnAttack;
        // Without the flag, the activation effect runs out on its own timer; with it, the effect
        // is pooled right away and the reference cleared.
        if (a_IsEndPower && this.m_ActivationFX != null)
        {
            this.m_ActivationFX.AddToPool();
            this.m_ActivationFX = null;
        }
        base.OnPowerDone();
    }

    protected override string[] CreateSfxLinkageList()
    {
        // Returns a single empty string as the only linkage entry.
        return new string[1] { string.Empty };
    }
}
