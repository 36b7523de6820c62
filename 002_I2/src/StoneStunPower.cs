/*
 * Runs the stone stun power. On unleash it plays its sound, subscribes to the caster's
 * OnReceiveHit and spawns three orbiting stones half a second apart. Each time the caster is hit
 * by a known hitter, the newest remaining stone is thrown at that hitter. ManagePowerDone
 * unsubscribes, stops the sound and kills every stone that was never thrown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoneStunPower : Power 
{
	#region Class & Subclass Variables
	private StoneStunData m_TypedPowerData;
	private List<StoneStunStone> m_Stones;
	private int m_NbSpheres;

	#endregion

	#region Main Methods
	public override void Cast()
	{
		m_TypedPowerData = PowerUtil.GetPowerData(EPower.STONE_STUN) as StoneStunData;
		SetPowerData(m_TypedPowerData);
		mCaster.CastPower( EPower.STONE_STUN , UnleashPower);
	}
	
	public override void UnleashPower ()
	{
		base.UnleashPower ();

		FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_StoneStun");
		m_Stones = new List<StoneStunStone>();
		mCaster.OnReceiveHit += OnReceiveHit;

		StartCoroutine(CreateAllSphere());
	}

	private IEnumerator CreateAllSphere()
	{
		int sphereCount = 0;
		FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.FX_StoneStun_Activate, mCaster.transform.position + mCaster.transform.up + Vector3.forward, Vector3.zero, 4);

		while(sphereCount < 3)
		{
			CreateSphere();
			sphereCount ++;
			// Kept equal to the list size, so the throw index m_NbSpheres - 1 names the last stone
			// even when a throw happens while stones are still spawning.
			m_NbSpheres = m_Stones.Count;
			yield return new WaitForSeconds(0.5f);
		}
	}

	private void CreateSphere()
	{
		// The stone spawns five units left of the power object. Its orbit coroutine runs its first
		// step inside Init and moves it next to the caster.
		Vector3 tPos 					= transform.position - transform.right * 5f;

		GameObject tStar				= FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.FX_StoneStun_Orb, tPos).gameObject;
		StoneStunStone tStone			= tStar.GetComponent<StoneStunStone>();
		tStone.Init(mCaster, m_TypedPowerData, 0);
		m_Stones.Add(tStone);
	}
	private void OnReceiveHit( HitData aHitData )
	{
		if( aHitData.Hitter != null && m_Stones.Count > 0 && m_NbSpheres > 0 )
		{
			TrowStone( aHitData.Hitter );
		}
	}

	private void TrowStone( CharacterController aTarget )
	{
		m_Stones[m_NbSpheres - 1].m_Target = aTarget;
		m_Stones[m_NbSpheres - 1].StopRotation();
		// The stone is removed from the list so ManagePowerDone skips the thrown stone, which returns itself to
		// the pool on impact.
		m_Stones.RemoveAt(m_NbSpheres - 1);
		m_NbSpheres--;
	}
	#endregion


	#region Other Methods
	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		base.ManagePowerDone( a_IsPowerCanceled );
		mCaster.OnReceiveHit -= OnReceiveHit;
		FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("Power_StoneStun");
		for(int i=0; i<m_Stones.Count; i++)
		{
			if(m_Stones[i] != null)
				m_Stones[i].Kill();
		}
		m_Stones = null;
		OnPowerDone();
	}
	#endregion
}
