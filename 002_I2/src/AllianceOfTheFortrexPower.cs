/*
 * Spawns the fortrex for this power. Cast resolves the data, records the caster for bullet hits,
 * and computes spawn points from the camera and player spawn. UnleashPower shakes the camera,
 * plays the fortrex and smoke effects, and initialises the fortrex with the power duration. Update
 * then polls the fortrex and forces the power done once it reports shooting finished.
 */
using UnityEngine;

public class AllianceOfTheFortrexPower : Power
{
	private const string ACTIVATION_SOUND 		= "AllianceOfTheFortrex_SFX";
	private const string DECELERATION_SOUND 	= "AllianceOfTheFortrex_Decelerate_SFX";

	private const float Z_OFFSET 				= -15.0f;
	private const float X_FORTREX_SPAWN_OFFSET 	= 5.0f;
	private const float X_SMOKE_SPAWN_OFFSET 	= 8.0f;
	
	private const float SMOKE_DURATION			= 2.0f;

	private AllianceOfTheFortrexData m_PowerData = null;
	
	private GameObject m_FortrexGO;
	private AllianceOfTheFortrexFortrex m_Fortrex;
	
	private Vector3 m_SpawnPos;
	private Vector3 m_SmokeSpawnPos;
	
	private void Update()
	{
	    if (m_Fortrex != null && m_Fortrex.GetShootingDone())
	    {
	        PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
	    }
	}
	
	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData( EPower.ALLIANCE_OF_THE_FORTREX ) as AllianceOfTheFortrexData;
		
		SetPowerData( m_PowerData );
		
		mCaster.CastPower(EPower.ALLIANCE_OF_THE_FORTREX, UnleashPower );
        m_PowerData.m_Caster = mCaster;
		
		// The spawn point takes the camera's x, ground height and the player spawn's z, plus the
		// offset; camera x 2, spawn z 0 and the default offset give (15, 0, -15).
		m_SpawnPos = new Vector3 (Camera.main.transform.position.x, 0, CombatManager.Instance.GetPlayerSpawnPoint ().z) + m_PowerData.m_FortrexSpawnPositionOffset;
		m_SmokeSpawnPos = new Vector3 (Camera.main.transform.position.x, 0, CombatManager.Instance.GetPlayerSpawnPoint ().z) + m_PowerData.m_SmokeSpawnPositionOffset;
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		Camera.main.transform.parent.GetComponent<CombatCamera>().AddCameraShake(new CamShake(3.5f, 70f, 0.98f));

		GameAudioManager.Instance.Play3DSoundWithParent(DECELERATION_SOUND, mCaster.transform);

		m_FortrexGO = FXManager.Instance.PlayFX(
				m_PowerData.m_FX_Fortrex,
				m_SpawnPos,
				Vector3.zero,
				GetDuration(),
				"Power"
			).gameObject;
		
		// The smokes live SMOKE_DURATION plus the fade wait and start fading at SMOKE_DURATION.
		FXManager.Instance.PlayFX(
				m_PowerData.m_FX_Smokes,
				m_SmokeSpawnPos,
				Vector3.zero,
				SMOKE_DURATION + m_PowerData.m_WaitingTimeFadeParticules,
				"Power",
				SMOKE_DURATION
			);
		
		m_Fortrex = m_FortrexGO.GetComponent<AllianceOfTheFortrexFortrex>();
	    m_Fortrex.Init(m_PowerData, GetDuration());
	}

	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		base.ManagePowerDone (a_IsPowerCanceled);
		
		// Stops only coroutines started on this component; the fortrex's own coroutines are
		// separate.
		StopAllCoroutines();
		OnPowerDone();
	}
}
