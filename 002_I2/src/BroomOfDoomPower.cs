/*
 * Runs the broom power. On unleash it spawns a broom element from the FX manager, subscribes to
 * its events and fades it in. Once the broom has appeared it orbits the caster while a polling
 * coroutine looks for an enemy in range. A found enemy stops the polling and is attacked; its hit
 * lands on the broom's damage event, and after the attack a cooldown coroutine restarts the
 * polling. When the power ends it unsubscribes and either pools the broom at once on cancel or
 * fades it out first.
 */
using FrimaEngine;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BroomOfDoomPower : Power {
  #region Constantes
  private const string COOLDOWN = "Cooldown";
  private const string SEARCH = "Search";
  private const string WAIT_UNTIL_DONE = "WaitUntilDone";
  #endregion

  #region Private variables
  private BroomOfDoomData mTypedPowerData;
  private BroomOfDoomElement m_Element;
  private CharacterController m_CurrentEnemy;
  #endregion

  #region Public methods
  public override void Cast() {
    mTypedPowerData = PowerUtil.GetPowerData(EPower.BROOM_OF_DOOM) as BroomOfDoomData;
    SetPowerData(mTypedPowerData);
    mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
  }

  public override void UnleashPower() {
    base.UnleashPower();
    MonoSingleton <FXManager>.Instance.PlayFX(mTypedPowerData.m_FxActivate,
      mCaster.transform.position, Vector3.forward,
      mTypedPowerData.m_AppearDuration, "Power", mTypedPowerData.m_AppearStopEmiter);
    GameObject go = MonoSingleton <FXManager>.Instance.PlayFX(mTypedPowerData.m_FxElement, 0f, "Power", -1f).gameObject;
    m_Element = go.GetComponent<BroomOfDoomElement>();
    m_Element.OnAppearDone              += OnAppearDone;
    m_Element.OnDamageDealt             += OnDamageDealt;
    m_Element.OnAttackDone              += OnAttackDone;
    m_Element.Init(mTypedPowerData, mCaster.transform, 0f);
    MonoSingleton<AudioManager>.Instance.PlaySound(mTypedPowerData.m_SfxAppearLinkage);
    m_Element.PlayAppear();
  }

  private void OnAppearDone() {
    m_Element.PlayRevolution();
    // Coroutines are started and stopped by name so StopCoroutine can find them, and stopping
    // first keeps a single copy running.
    StopCoroutine(SEARCH);
    StartCoroutine(SEARCH);
  }

  /// <summary>
  /// Polls about every 0.01 seconds until AttackClosestEnemy finds a target and stops it.
  /// </summary>
  private IEnumerator Search() {
    while (true) {
    yield return new WaitForSeconds(0.01f);
    AttackClosestEnemy();
    }
  }

  /// <summary>
  /// m_CurrentEnemy is the enemy of the attack under way, since the polling that reassigns it is
  /// stopped while the broom attacks.
  /// </summary>
  private void OnDamageDealt() {
    MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_SfxHitLinkage, m_CurrentEnemy.transform.position);
    HitData hit = new HitData(GetDamage(mTypedPowerData.m_FlatDamage, mTypedPowerData.m_DamageRatio), null,
      mTypedPowerData.PowerColor);
    m_CurrentEnemy.ReceiveHit(hit);
  }

  private void OnAttackDone() {
    StopCoroutine(COOLDOWN);
    StartCoroutine(COOLDOWN);
  }

  private IEnumerator Cooldown() {
    yield return new WaitForSeconds(mTypedPowerData.m_AttackCooldown);
    StopCoroutine(SEARCH);
    StartCoroutine(SEARCH);
  }

  /// <summary>
  /// Picks a random enemy in range of the caster, not the nearest; a null result leaves the polling
  /// running.
  /// </summary>
  private void AttackClosestEnemy() {
    m_CurrentEnemy = CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position,
      mTypedPowerData.m_AttackRange);
    if (m_CurrentEnemy != null) {
      StopCoroutine(SEARCH);
      m_Element.PlayAttack(m_CurrentEnemy.transform);
    }
  }
  #endregion

  #region Private methods
  protected override void ManagePowerDone(bool a_IsPowerCanceled) {
    base.ManagePowerDone(a_IsPowerCanceled);
    m_Element.OnAppearDone				-= OnAppearDone;
    m_Element.OnDamageDealt       -= OnDamageDealt;
    m_Element.OnAttackDone        -= OnAttackDone;
    StopCoroutine(SEARCH);
    StopCoroutine(COOLDOWN);
    if (a_IsPowerCanceled) {
      MonoSingleton<FXManager>.Instance.AddToPool(m_Element.gameObject, "Power");
      StopCoroutine(WAIT_UNTIL_DONE);
      OnPowerDone();
    } else {
      MonoSingleton<AudioManager>.Instance.PlaySound(mTypedPowerData.m_SfxDisappearLinkage);
      m_Element.PlayDisappear();
      StopCoroutine(WAIT_UNTIL_DONE);
      StartCoroutine(WAIT_UNTIL_DONE);
    }
  }

  /// <summary>
  /// Counts frame time so the broom can finish fading and its particles die out before it is pooled
  /// and the power reports done.
  /// </summary>
  private IEnumerator WaitUntilDone() {
    float time = 0f;

    while (time < mTypedPowerData.m_WaitingTimeFadeParticules) {
      time += Time.deltaTime;
      yield return 0;
    }
    MonoSingleton<FXManager>.Instance.AddToPool(m_Element.gameObject, "Power");
    OnPowerDone();
  }
  #endregion
}
