/*
 * Summons the saber object, makes it follow the caster, and hands it to SaberSlashAnimation. When
 * the appear fade ends, a loop starts. Each pass picks a random enemy within range and attacks it.
 * After a cooldown it picks again, and if no enemy is found it retries every frame. OnHit damages
 * the last picked enemy. Cancelling returns the saber to the pool at once. A normal end fades it
 * out and waits before pooling.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class SaberSlashPower : Power
{
	private SaberSlashData mTypedPowerData;
	private GameObject m_SaberFX;
	private SaberSlashAnimation m_SaberSlashAnimation;
	private CharacterController m_CurrentCharacter;
	
	public SaberSlashPower()
	{
	}
	
	public override void Cast()
	{		
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SABER_SLASH) as SaberSlashData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
    }
	
	public override void UnleashPower()
	{
		base.UnleashPower();

        m_SaberFX = FXManager.Instance.PlayFX(mTypedPowerData.m_SaberFX,0,"Power").gameObject;
		m_SaberSlashAnimation = m_SaberFX.GetComponent<SaberSlashAnimation>();
		m_SaberSlashAnimation.OnHit += OnHit;

        m_SaberSlashAnimation.Init(mTypedPowerData, mCaster.gameObject);
		m_SaberSlashAnimation.OnAppearDone += OnAppearDone;
		m_SaberSlashAnimation.Appear();
	}
	
	private void OnAppearDone()
	{
		m_SaberSlashAnimation.OnAppearDone -= OnAppearDone;
		AttackClosestEnemy(false);
	}
	
	/// <summary>
	/// Started and stopped by name, so string-based StopCoroutine calls can end it.
	/// </summary>
	public IEnumerator Cooldown()
	{
		yield return new WaitForSeconds(mTypedPowerData.m_Cooldown);
		AttackClosestEnemy(false);
		
		yield break;
	}
	
	public IEnumerator Search()
	{
		while(true)
		{
			yield return null;
			AttackClosestEnemy(true);
		}
	}
	
	/// <summary>
	/// When no enemy is found from Search, the search is left running instead of restarted.
	/// </summary>
	private void AttackClosestEnemy(bool a_IsSearching)
	{
		m_CurrentCharacter = CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position, mTypedPowerData.m_AttackRange);
		
		if(m_CurrentCharacter != null)
		{
			m_SaberSlashAnimation.AttackTarget(m_CurrentCharacter.transform);
			StopCoroutine("Search");
			StopCoroutine("Cooldown");
			StartCoroutine("Cooldown");
		}
		else if(a_IsSearching == false)
		{
			StopCoroutine("Cooldown");
			StopCoroutine("Search");
			StartCoroutine("Search");
		}
	}

	private void OnHit()
	{
		// The most recent pick may have found no enemy.
		if(m_CurrentCharacter == null)
			return;
		
		HitData hitDataTmp = new HitData(GetDamage(mTypedPowerData.m_FlatDamage, mTypedPowerData.m_DamageRatio),null, mTypedPowerData.PowerColor);
		hitDataTmp.HitSoundName = mTypedPowerData.m_HitSFXLinkage;
		FXManager.Instance.PlayFX(mTypedPowerData.m_HitFX, m_CurrentCharacter.transform.position, Vector3.forward, mTypedPowerData.m_HitFXDuration,"Power");
		m_CurrentCharacter.ReceiveHit(hitDataTmp);
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		m_SaberSlashAnimation.StopAll();
		m_SaberSlashAnimation.OnHit -= OnHit;
		StopAllCoroutines();
		
		// A cancel skips the fade and finishes immediately.
		if(a_IsPowerCanceled)
		{
			m_SaberSlashAnimation.OnAppearDone -= OnAppearDone;
			FXManager.Instance.AddToPool(m_SaberFX, "Power");
			AudioManager.Instance.StopSound(mTypedPowerData.m_LoopingSFXLinkage);
 			OnPowerDone();
		}
		else
		{
			FXManager.Instance.StopParticleEmitters(m_SaberFX);
			m_SaberSlashAnimation.Disappear();
			
			StopCoroutine("WaitUntilDone");
			StartCoroutine("WaitUntilDone");
		}
		
	}
	
	/// <summary>
	/// Keeps the saber out of the pool until its particles and dissolve have had time to play.
	/// </summary>
	private IEnumerator WaitUntilDone()
	{
		float WaitingTimeFadeParticeles = mTypedPowerData.m_WaitingTimeFadeParticules;
		float time = 0f;

		while (time < WaitingTimeFadeParticeles)
		{
			time += Time.deltaTime;
			yield return 0;
		}


		FXManager.Instance.AddToPool(m_SaberFX, "Power");

		OnPowerDone();
		
		yield break;
	}
}
