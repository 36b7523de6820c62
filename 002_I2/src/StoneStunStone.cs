/*
 * Controls one stone of the stone stun power. Init starts two coroutines: SpinLocal ramps the
 * rotation speeds up to their caps, and SpinGlobal moves the stone on a circle around the caster.
 * StopRotation ends both and starts ManageCollisions. Once m_Target is set, Update steers the
 * stone toward it, and touching that target petrifies and knocks it back, then pools the stone.
 * StopSpinning instead fades the speeds out before pooling.
 */
using System.Collections;
using UnityEngine;

public class StoneStunStone : MonoBehaviour 
{
	#region Class & Subclass Variables

	private const float GLOBAL_SPEED = 2.5f;
	private const float LOCAL_SPEED = 200f;
	private const float DISSOLVE_SLOWNESS = 3;

	public CollisionSampler m_CollisionSampler;
    public CharacterController m_Target;

	private Vector3 m_ChaseDirection;
	private float m_ChaseSpeed = 10;
	private float m_GlobalRotationSpeed;
	private float m_LocalRotationSpeed;
	private float m_MaxLocalRotationSpeed = 386f;
	private float m_MaxGlobalRotationSpeed = 210f;
	private KnightController m_Caster;
	private StoneStunData m_PowerData;
	private float m_Angle;
	#endregion


	#region Main Methods

	public void Init (KnightController aCaster, StoneStunData aPowerData, float aStartAngle) 
	{ 
		m_Angle = aStartAngle;
		transform.rotation = Quaternion.Euler(Vector3.zero);
		m_Caster = aCaster;
		m_GlobalRotationSpeed = 0;
		m_LocalRotationSpeed = 0;
		m_PowerData = aPowerData;
		// Started by name so that StopRotation can stop them by name.
		StartCoroutine("SpinLocal");
		StartCoroutine("SpinGlobal");
	}

	public void StopRotation()
	{
		StopCoroutine("SpinLocal");
		StopCoroutine("SpinGlobal");
		StartCoroutine("ManageCollisions");
	}
	
	void Update()
	{
		if(m_Target != null)
		{
			// Aims at the target offset by the stone's own up axis and recomputes the aim every
			// frame. The stored direction is reused for the knockback.
			m_ChaseDirection = (m_Target.transform.position - transform.position + transform.up).normalized;
			transform.position += m_ChaseDirection * m_ChaseSpeed * Time.deltaTime;
		}
	}

	private IEnumerator SpinGlobal()
	{
		while(true)
		{
			Vector3 pos = Vector3.zero;
			// The orbit has radius GLOBAL_SPEED (2.5) around the caster at a fixed height of 1.
			// The angle grows by the global speed in degrees per second, converted to radians.
			pos.x = m_Caster.transform.position.x + Mathf.Sin(m_Angle) * GLOBAL_SPEED;
			pos.y = 1;
			pos.z = m_Caster.transform.position.z + Mathf.Cos(m_Angle) * GLOBAL_SPEED;
			transform.position = pos;

			m_Angle += m_GlobalRotationSpeed * Mathf.Deg2Rad * Time.deltaTime;

			yield return null;
		}
	}
		
	private IEnumerator SpinLocal()
	{
		while(true)
		{
			// Both speeds grow by 200 degrees per second until capped; the global speed reaches
			// its cap of 210 after 1.05 s.
			m_GlobalRotationSpeed = Mathf.Min(m_MaxGlobalRotationSpeed, m_GlobalRotationSpeed + LOCAL_SPEED * Time.deltaTime);
			m_LocalRotationSpeed = Mathf.Min(m_MaxLocalRotationSpeed, m_LocalRotationSpeed + LOCAL_SPEED * Time.deltaTime);

			yield return null;
		}
	}
		
	private IEnumerator ManageCollisions()
	{
		while(true)
		{
			var tCollisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);

			// Only the chased target counts; other sampled enemies are ignored.
			for(int i = tCollisionList.Count - 1; i >= 0; --i)
			{
				EnemyController tEnemy = tCollisionList[i].GetComponent<EnemyController>();

				if( tEnemy != null && tEnemy == m_Target )
				{
					FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.FX_StoneStun_OrbImpact, tEnemy.transform.position, Vector3.zero, 1);
					
					PetrifiedEffect tEffect = tEnemy.AddStatusEffect<PetrifiedEffect>() ;
					
					// If no effect could be added, the stone stays alive and keeps chasing.
					if( tEffect != null )
					{
						tEnemy.KnockBack(m_ChaseDirection, 0.5f);

						PetrifiedEffectData tData = new PetrifiedEffectData();
						tData.m_Duration = PowerUtil.GetEffect( m_PowerData.m_PetrifiedDuration, m_PowerData.PowerColor );
						tData.m_StatusClass = typeof(PetrifiedEffect);
						tData.m_PowerMaterial = m_PowerData.Petrified_Material;
						tData.m_StoneStunSmallExplodeFX = m_PowerData.FX_StoneStun_SmallExplode;
						tData.m_InSfxLinkage = "StoneStun_Hit_SFX";
						tData.m_OutSfxLinkage = "StoneStun_Out_SFX";

						tEffect.Init( tData );

						Kill();
					}
				}
			}
			yield return null;
		}
	}

	public void Kill()
	{
		StopAllCoroutines();
		FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
	}

	public void StopSpinning()
	{
		StopCoroutine("ManageCollisions");

		StartCoroutine("Disappear");
	}

	private IEnumerator Disappear()
	{
		float tDissolve = 1f;

		while(tDissolve > 0)
		{
			// Dissolve falls from 1 to 0 over DISSOLVE_SLOWNESS (3) seconds, scaling both speeds
			// down linearly.
			tDissolve -= Time.deltaTime / DISSOLVE_SLOWNESS;
			m_GlobalRotationSpeed = m_MaxGlobalRotationSpeed * tDissolve;
			m_LocalRotationSpeed = m_MaxLocalRotationSpeed * tDissolve;
			yield return null;
		}

		StopCoroutine("SpinGlobal");
		StopCoroutine("Spin");
		FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
	}
    #endregion
}
