/*
 * Buffs the caster for the power's duration. Cast picks a weapon glow effect by knight type.
 * UnleashPower starts the duration coroutine, a looping sound, two sword effects parented to the
 * caster, the glow on the weapon bone and two critical-hit status effects. The sword effects are
 * kept unrotated every frame. ManagePowerDone detaches them, stops the loop and the coroutines and
 * reports the power done right away, whether it was cancelled or not.
 */
using UnityEngine;
using FrimaEngine;

public class ChampionOfChivalryPower : Power {
  #region Constants
  private const string POWER_SOUND = "Power_ChampionOfChivalry";
  private const string SWORDS_CROSSING_SOUND = "ChampionOfChivalry_SwordsCrossing";
  #endregion

  #region Private variables
  private ParticleSystem[] m_ParticleSystems;
  private ChampionOfChivalryData mTypedPowerData;
  private GameObject		m_ActivateFXGO;
  private GameObject		m_SwordsCrossedFXGO;
  private GameObject    m_WeaponFXGO;
  private EFX           m_WeaponFX;
  private AudioSource   m_LoopingSFX;
  #endregion

  #region Public methods
  public override void Cast() {
    mTypedPowerData = PowerUtil.GetPowerData(EPower.CHAMPION_OF_CHIVALRY) as ChampionOfChivalryData;
    SetPowerData(mTypedPowerData);
    mCaster.CastPower(EPower.CHAMPION_OF_CHIVALRY, UnleashPower);
    // InitWeapon runs in Cast, before UnleashPower needs the chosen effect; a knight type that is
    // not in the switch leaves m_WeaponFX unchanged.
    InitWeapon();
  }

  public override void UnleashPower() {
    base.UnleashPower();
    StartCoroutine("PowerDuration", GetDuration());
    m_LoopingSFX = MonoSingleton <GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform);
    ActivateSwords();
    SetWeaponFX();
    SetBuffs();
  }

  /// <summary>
  /// The sword effects are children of the caster, so their world rotation is reset each frame to
  /// stop them turning with it. Only m_ActivateFXGO is checked because both are created together in
  /// ActivateSwords.
  /// </summary>
  private void Update() {
    if (m_ActivateFXGO) {
      m_ActivateFXGO.transform.rotation			 = Quaternion.Euler(0f, 0f, 0f);
      m_SwordsCrossedFXGO.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
    }
  }
  #endregion

  #region Private methods
  private void InitWeapon() {
    switch (mCaster.GetKnightType()) {
    case EKnightType.Clay:
      m_WeaponFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
      break;
    case EKnightType.Macy:
      m_WeaponFX = EFX.MACY_YELLOW_WEAPON_GLOW;
      break;
    case EKnightType.Aaron:
      m_WeaponFX = EFX.AARON_YELLOW_WEAPON_GLOW;
      break;
    case EKnightType.Lance:
      m_WeaponFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
      break;
    case EKnightType.Axl:
      m_WeaponFX = EFX.AXL_YELLOW_WEAPON_GLOW;
      break;
    }
  }

  private void ActivateSwords() {
    // Effects live for the duration plus the fade wait so their particles can die out after the
    // buff; position is set before parenting so they start on the caster.
    float duration                                 = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
    m_ActivateFXGO      				             		 = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFX, duration, "Power", GetDuration()).gameObject;
    m_SwordsCrossedFXGO						             	 = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_SwordsCrossedFX, duration, "Power", GetDuration()).gameObject;
    m_ActivateFXGO.transform.position			       = mCaster.transform.position;
    m_SwordsCrossedFXGO.transform.position	       = mCaster.transform.position;
    m_ActivateFXGO.transform.parent				         = mCaster.transform;
    m_SwordsCrossedFXGO.transform.parent		       = mCaster.transform;
    MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SWORDS_CROSSING_SOUND, mCaster.transform);
  }

  private void SetWeaponFX() {
    Vector3 weaponBonePosition                     = mCaster.GetWeaponBone().position;
    float duration                                 = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
    // The glow is parented to the weapon bone with zeroed local position and rotation, so it
    // follows the weapon exactly. Aaron's glow gets no trail enabled or recolored.
    m_WeaponFXGO                                   = MonoSingleton<FXManager>.Instance.PlayFX(m_WeaponFX, weaponBonePosition, Vector3.zero, duration, "Power", GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn).gameObject;
    m_WeaponFXGO.transform.parent                  = mCaster.GetWeaponBone().transform;
    m_WeaponFXGO.transform.localPosition           = Vector3.zero;
    m_WeaponFXGO.transform.localEulerAngles        = Vector3.zero;
    if (mCaster.GetKnightType() != EKnightType.Aaron) {
      m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
    }
    SetWeaponFXColor();
  }

  /// <summary>
  /// Two separate status effects are added, one carrying only the chance bonus and one only the
  /// damage bonus; if AddStatusEffect returns null, that bonus is skipped.
  /// </summary>
  private void SetBuffs() {
    CriticalModifierEffect critChanceModifier      = mCaster.AddStatusEffect<CriticalModifierEffect>();
    if (critChanceModifier != null) {
      CriticalModifierEffectData critChanceData          = new CriticalModifierEffectData();
      critChanceData.CriticalChanceBonus                 = mTypedPowerData.m_CritChanceModifier;
      critChanceData.m_StatusClass                       = typeof(CriticalModifierEffect);
      critChanceData.m_Caster                            = mCaster.gameObject;
      critChanceModifier.Init((StatusEffectData)critChanceData);
    }
    CriticalModifierEffect critDamageModifier      = mCaster.AddStatusEffect<CriticalModifierEffect>();
    if (critDamageModifier != null) {
      CriticalModifierEffectData critDamageData          = new CriticalModifierEffectData();
      critDamageData.m_CriticalDamageBonus               = mTypedPowerData.m_CritDamageMultiplier;
      critDamageData.m_StatusClass                       = typeof(CriticalModifierEffect);
      critDamageData.m_Caster                            = mCaster.gameObject;
      critDamageModifier.Init((StatusEffectData)critDamageData);
    }
  }

  private void SetWeaponFXColor() {
    m_ParticleSystems                              = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
    if (mCaster.GetKnightType() != EKnightType.Aaron) {
      MeleeWeaponTrail tempMeleeWeaponTrail        = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
      // The color array is filled with one color and assigned back to the trail.
      Color[] tempColors                           = tempMeleeWeaponTrail._colors;
      for (int i = 0; i < tempColors.Length; i++) {
        tempColors[i]                              = mTypedPowerData.m_WeaponFXColor;
      }
      tempMeleeWeaponTrail._colors                 = tempColors;
    }
    // Every child particle system, Aaron's included, gets the same start color.
    for (int j = 0; j < m_ParticleSystems.Length; j++){
      m_ParticleSystems[j].startColor = mTypedPowerData.m_WeaponFXColor;
    }
  }

  protected override void ManagePowerDone(bool a_IsPowerCanceled) {
    base.ManagePowerDone(a_IsPowerCanceled);
    // Unparented so the sword effects stay where they are and play out their lifetime instead of
    // moving with the caster.
    m_ActivateFXGO.transform.parent = null;
    m_SwordsCrossedFXGO.transform.parent = null;
    m_LoopingSFX.Stop();
    StopAllCoroutines();
    OnPowerDone();
  }
  #endregion
}
