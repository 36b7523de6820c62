/*
 * Runs the starfall power. Cast fetches the typed data and asks the caster to cast, and the
 * caster's callback UnleashPower starts the sound and the aura, resets the timer and flags, and
 * marks activation complete. From then on, each frame while the timer is within the data's
 * Duration, Update scans around the caster and starts a meteor volley over every enemy found. At
 * most one volley starts per m_StarSpawnCD seconds. ManagePowerDone stops the sound and the volley
 * coroutine and resets the timer.
 */
using UnityEngine;
using System.Collections;

public class StarfallPower : Power
{
	#region Class & Subclass Variables

	private const string POWER_SOUND = "Power_Starfall";
	private const string STAR_SOUND = "Starfall_Star";

	private const float Y_OFFSET 				= 20f;
	private const float WAIT_ACTIVATION_TIME 	= 2f;

	private StarfallData m_PowerData;
	private Collider[] m_EnemiesToHit;
	private GameObject m_Aura;
	private AudioSource m_AudioSource;

	// Timer of the power
	private float m_PowerTimer;
	private bool m_Shot, m_ActivationCompleted;
	#endregion


	#region Main Methods

	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.STARFALL) as StarfallData;

		SetPowerData(m_PowerData);

		mCaster.CastPower( EPower.STARFALL , UnleashPower);
	}

	void Update()
	{
		float tDeltaTime = Time.deltaTime;

		m_PowerTimer += tDeltaTime;

		// In the last second before GetDuration, the volume drops by one unit per second of frame
		// time.
		if(m_PowerTimer >= GetDuration() - 1f)
		{
			m_AudioSource.volume -= tDeltaTime;
		}

		if(m_PowerTimer <= m_PowerData.Duration && m_ActivationCompleted)
		{
			Starfall();
		}
	}
		
	public override void UnleashPower ()
	{
		base.UnleashPower ();
		m_AudioSource = FrimaEngine.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform);

		Init();

		// The aura outlives the power by m_WaitingTimeFadeParticules and is parented to the caster
		// so it follows them.
		m_Aura = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;
		m_Aura.transform.parent = mCaster.transform;

		m_ActivationCompleted = true;
	}
	#endregion


	#region Other Methods

	private void CheckEnemiesInRange()
	{
		m_EnemiesToHit = Physics.OverlapSphere(mCaster.transform.position, m_PowerData.m_AuraRange, (int)LayerMaskConstants.ENEMY);
	}

	private IEnumerator SpawnMeteors()
	{
		// Starfall starts this coroutine every frame it finds enemies, but while a volley's
		// cooldown runs, m_Shot makes each extra start end at once.
		if(m_EnemiesToHit.Length > 0 && !m_Shot)
		{
			FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(STAR_SOUND);
			m_Shot = true;

			// For each enemy
			for(int i = 0; i < m_EnemiesToHit.Length; i++)
			{
				GameObject tCurrentEnemy 	= m_EnemiesToHit[i].gameObject;

				Vector3 tEnemyPos 			= m_EnemiesToHit[i].transform.position;
				// Each meteor spawns Y_OFFSET (20) units above its enemy.
				tEnemyPos.y 				+= Y_OFFSET;

				GameObject tStar			= FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_MeteorFX, tEnemyPos, Vector3.forward).gameObject;
				StarfallMeteor tMeteor 		= tStar.GetComponent<StarfallMeteor>();
				tMeteor.Init(m_PowerData, tCurrentEnemy);
			}

			yield return new WaitForSeconds(m_PowerData.m_StarSpawnCD);

			m_Shot = false;
		}
	}

	private void Starfall()
	{
		CheckEnemiesInRange();

		if(m_EnemiesToHit.Length > 0)
		{
			// Started by name so that ManagePowerDone can stop it by the same name.
			StartCoroutine("SpawnMeteors");
		}
	}
		
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);

		m_AudioSource.Stop();

		StopCoroutine("SpawnMeteors");

		m_PowerTimer = 0;

		OnPowerDone ();
	}
		
	private void Init()
	{
		m_PowerTimer				= 0;
		m_Shot						= false;
		m_ActivationCompleted		= false;
	}
	#endregion
}
