/*
 * Controls one orb dropped along the storm dragon trail. Activate turns the orb from white to
 * yellow and, when given the next orb, grows an electric gate line and collider toward it. Explode
 * stuns and damages the enemies near the orb and then pools it. OnEnterPool restores the white,
 * gate-less state so that a reused orb starts fresh.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class StormDragonLightningBolt : MonoBehaviour, IPoolableObject
{
	#region Class & Subclass Variables
	public GameObject m_WhiteOrb;
	public GameObject m_YellowOrb;
	public GameObject m_ElectricGate;
	public LineRenderer m_ElectricGateLineRenderer;
	public BoxCollider m_ElectricGateCollider;

	private const float ELECTRIC_SPEED = 0.25f;

	private float m_ElectricGateLength = 0;
	private Vector3 m_ElectricGatePos = Vector3.zero;	
	#endregion


	#region Main Methods
	void OnEnable()
	{}

	public void Activate(StormDragonLightningBolt aNextBolt)
	{
		m_WhiteOrb.SetActive(false);
		m_YellowOrb.SetActive(true);

		if(aNextBolt)
		{
			m_ElectricGate.SetActive(true);
			m_ElectricGateLineRenderer.SetPosition(1,Vector3.zero);
			m_ElectricGatePos = Vector3.zero;
			m_ElectricGateLength = Vector3.Distance(aNextBolt.transform.position, transform.position);
			// Facing the next orb lets the gate grow along local +Z.
			transform.LookAt(aNextBolt.transform);
			StartCoroutine("CloseElectricGate");
		}
	}

	private IEnumerator CloseElectricGate()
	{
		// The gate grows by ELECTRIC_SPEED (0.25) units per frame, so a 5-unit gap closes in 20
		// frames. The collider is centred at half the length so it spans from the orb to the tip.
		while(m_ElectricGatePos.z < m_ElectricGateLength)
		{
			m_ElectricGatePos.z += ELECTRIC_SPEED;
			m_ElectricGateLineRenderer.SetPosition(1, new Vector3(0,0,m_ElectricGatePos.z));
			m_ElectricGateCollider.center = new Vector3(0,1,m_ElectricGatePos.z * 0.5f);
			m_ElectricGateCollider.size = new Vector3(0.75f,0,m_ElectricGatePos.z);
			yield return null;
		}
	}

	public void Explode()
	{
		StormDragonData tData = PowerUtil.GetPowerData(EPower.STORM_DRAGON) as StormDragonData;
		Collider[] tCols = Physics.OverlapSphere(transform.position, tData.m_OrbExplosionRadius, (int)LayerMaskConstants.ENEMY);

		for(int i = 0; i < tCols.Length; i++)
		{
			EnemyController tEnemy = tCols[i].GetComponent<EnemyController>();

			if(tEnemy && !tEnemy.IsDead())
			{
				int tVersion = ProgressionManager.PowerProgressionManager.GetProgression(EPower.STORM_DRAGON).CurVersion;

				// Version 4 with three stun entries uses index 2.
				tVersion = Mathf.Clamp(tVersion, 0, tData.m_StunDuration.Count - 1);

				tEnemy.GoStun(tData.m_StunDuration[tVersion]);

				HitData tPowerHit = new HitData(PowerUtil.GetDamage(tData.m_OrbExplosionFlatBaseDamage, tData.m_OrbExplosionAttackPowerPercent, tData.PowerColor), null, tData.PowerColor);
				tPowerHit.HitStrength =  EHitStrength.WEAK ;
				tPowerHit.IsDirect =  false ;
				tPowerHit.HitSoundName = "Sound_TODO";
				tPowerHit.HitFX = tData.m_ElectrocuteFX;
				tPowerHit.FxPoolName = "Power";

				tEnemy.ReceiveHit(tPowerHit);
			}
		}

		// Returns itself to the pool once every enemy in range is handled.
		FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
	}
	#endregion


	#region IPoolableObject Methods
	public void OnEnterPool ()
	{
		m_WhiteOrb.SetActive(true);
		m_YellowOrb.SetActive(false);
		m_ElectricGate.SetActive(false);
		m_ElectricGateCollider.size = Vector3.zero;
	}

	public void OnExitPool ()
	{
	}
	#endregion
}
