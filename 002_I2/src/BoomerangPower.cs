/*
 * Throws a boomerang projectile from in front of the caster toward the closest target. Update
 * watches the projectile object and asks the activation manager to end the power once it is no
 * longer active. A normal end plays a return effect parented to the caster for one second before
 * OnPowerDone; a cancel finishes at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class BoomerangPower : Power
{
	private const float RETURN_TIME = 1;
	private const float Y_OFFSET = 1;
	
	private BoomerangData m_PowerData;
	private GameObject m_BoomerangGO;
	private bool m_BoomerangSpawn;
	private bool m_CoroutineStarted;
	
	public override void Cast()
	{
		m_BoomerangSpawn = false;
		m_CoroutineStarted = false;
		
		m_PowerData = PowerUtil.GetPowerData(EPower.BOOMERANG) as BoomerangData;
		SetPowerData(m_PowerData);
		
		// The projectile reads the caster from this shared data object.
		m_PowerData.m_Caster = mCaster;
		mCaster.CastPower(EPower.BOOMERANG, UnleashPower);
	}
	
	private void Update()
	{
		// m_CoroutineStarted makes this request fire only once per throw.
		if(m_BoomerangSpawn && !m_BoomerangGO.activeInHierarchy && !m_CoroutineStarted)
		{
			PowerActivationManager.Instance.ForcePowerDone(m_PowerData.PowerID);
			m_CoroutineStarted = true;
		}
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		SpawnBoomerang();
	}
	
	private void SpawnBoomerang()
	{
		FXManager.Instance.PlayFX(m_PowerData.m_ActivateFX, mCaster.GetShieldTransform().position, Vector3.zero, 0.5f , "Power",-1,false);
		
		m_BoomerangGO = FXManager.Instance.PlayFX(m_PowerData.m_BoomerangFX, GetSpawnPosition(), Vector3.right, 0f  , "Power",-1,false).gameObject;
		BoomerangProjectile boomerangPr = m_BoomerangGO.GetComponent<BoomerangProjectile>();
		
		m_BoomerangGO.GetComponent<SphereCollider>().radius = m_PowerData.m_BoomerangRadius;
		
		// The spawn position is recomputed here; it matches the placement above as long as the
		// caster has not moved.
		boomerangPr.Init(m_PowerData, GetDirection(), GetSpawnPosition());
		
		m_BoomerangSpawn = true;
	}
	
	private Vector3 GetDirection()
	{
		Vector3 dir = CombatEnemyUtil.GetClosestTargetDirection(mCaster);
		
		return dir;
	}
	
	private Vector3 GetSpawnPosition()
	{
		Vector3 dir = mCaster.transform.forward;
		Vector3 spawnPos = dir*m_PowerData.m_SpawnOffset+mCaster.transform.position;
		// With the caster at the origin facing +z and the default offset 1.5, the boomerang
		// appears at (0, 1, 1.5).
		spawnPos.y ++ ;
		return spawnPos;
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		
		StopAllCoroutines();

		if (a_IsPowerCanceled)
		{
			OnPowerDone();
			return;
		}
		
		StartCoroutine("PlayReturnFX");
	}
	
	private IEnumerator PlayReturnFX()
	{
		m_CoroutineStarted = true;
		
		GameObject temp = FXManager.Instance.PlayFX(m_PowerData.m_ReturnFX, mCaster.transform.position, Vector3.zero, 1f ,  "Power",-1,false).gameObject;
		temp.transform.parent = mCaster.transform;
		
		yield return new WaitForSeconds(RETURN_TIME);
		
		OnPowerDone();
	}
}
