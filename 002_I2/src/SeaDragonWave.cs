/*
 * Moves a wave object along a chain of trail colliders after a short delay, hitting enemies it
 * touches, and switches its animation to the crush state once it passes the middle of the chain.
 * Init stores the data and the collider list, then SetupWave builds one strong blue hit and starts
 * the MoveWave coroutine. Each step lerps between two neighbouring colliders at a speed scaled by
 * that segment's length, and destroys each collider once the wave has passed it. At the end,
 * OnWaveCrush subscribers are notified, and the wave plays its crash sound and effect and returns
 * to the "Power" pool.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;

public class SeaDragonWave : MonoBehaviour
{
	private SeaDragonData	m_Data;
	private Vector3			m_TargetPos;
	private Vector3			m_Direction;
	private Animator		m_WaveAnimator;
	/// <summary>
	/// The caller keeps a reference to this same list, which can still grow while MoveWave waits
	/// for at least two entries.
	/// </summary>
	private List<TrailCollider>	m_ColliderList;
	private HitData			m_Hit;
	private bool			m_Crushed;
	private bool			m_WaveCrushed;
	private float			m_MaxMagnitude;
	private int				m_Damage;

	public event System.Action		OnWaveCrush;

	public void	Init(SeaDragonData aData, List<TrailCollider> aColliderList)
	{
		AudioManager.Instance.PlaySound("SeaDragon_Wave_SFX");
		
		m_Crushed = false;
		m_Data = aData;
		m_WaveAnimator = GetComponentInChildren<Animator>();
		m_ColliderList = aColliderList;
		SetupWave();
	}

	private void SetupWave()
	{
		AudioManager.Instance.PlaySound("SeaDragon_Wave_SFX");

		// Built once per wave, so every enemy that enters the trigger receives this same HitData
		// instance.
		m_Hit		= new HitData(PowerUtil.GetDamage(m_Data.m_WaveFlatBaseDamage , m_Data.m_WaveAttackPowerPercent, EPowerColor.BLUE), m_Data.m_Caster, EPowerColor.BLUE);
		m_Hit.HitStrength = EHitStrength.STRONG;
		StartCoroutine(MoveWave());
	}
	private void	SetWaveDirection()
	{
		m_Direction	= transform.position - m_TargetPos;

		Quaternion	q1 = Quaternion.LookRotation(m_Direction);
		// The turn fraction is the remaining distance over the segment length, and Slerp clamps it
		// to 0..1. For example, 3 units left on a 6-unit segment turns the wave halfway toward the
		// new facing.
		transform.rotation = Quaternion.Slerp(transform.rotation, q1, m_Direction.magnitude/(m_MaxMagnitude));
	}

	void	OnTriggerEnter(Collider aColldier)
	{
		// Shifts 1 by the collider's layer index and tests that bit against the ENEMY mask.
		if ((1 << aColldier.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
		{
			aColldier.GetComponent<CharacterController>().ReceiveHit(m_Hit);
		}
	}
	private	IEnumerator	MoveWave()
	{
		// Computed once, before any waiting. For example, 7 colliders give 3.5, which RoundToInt
		// rounds to 4.
		int midCount = Mathf.RoundToInt(m_ColliderList.Count * 0.5f);

		float time = 0;
		// Waits about 0.3 seconds of frame time before moving.
		while (time < 0.3f)
		{
			time += Time.deltaTime;
			yield return 0;
		}
		while (m_ColliderList.Count < 2)
		{
			yield return 0;
		}
		// Starts at index 1 and stops before the last entry, so i + 1 is always valid. Count is
		// re-read on each pass, so colliders added during travel extend the path.
		for (int i = 1; i < m_ColliderList.Count - 1; ++i)
		{
			if (i >= midCount && !m_Crushed)
			{
				m_Crushed = true;
				StartCrush();
			}
			float	distanceTraveledInPercent = 0;
			m_TargetPos = m_ColliderList[i].transform.position;
			m_MaxMagnitude = Vector3.Distance(m_ColliderList[i].transform.position, m_ColliderList[i + 1].transform.position);
			// This is the fraction of the segment covered per second. For example, a speed of 10
			// on a 5-unit segment gives 2, so the segment takes 0.5 s.
			float speedRatio = m_Data.m_WaveSpeed / m_MaxMagnitude;
			while (distanceTraveledInPercent < 1.0f)
			{
				distanceTraveledInPercent += (speedRatio) * Time.deltaTime;
				SetWaveDirection();
				// Lerp clamps the fraction, so overshooting 1 on the last frame still lands
				// exactly on the next collider.
				transform.position = Vector3.Lerp(m_ColliderList[i].transform.position, m_ColliderList[i + 1].transform.position, distanceTraveledInPercent);
				yield return null;
			}
			m_ColliderList[i].DestroyCollider();
		}
		OnWaveCrushed();
		KillWave();
	}

	private void	KillWave()
	{
		// Cleared so a pooled instance can crush again on its next run.
		m_Crushed = false;
		AudioManager.Instance.StopSound("SeaDragon_Wave_SFX", 2F);
		AudioManager.Instance.PlaySound("SeaDragon_WaveCrush_SFX");
		FXManager.Instance.PlayFX(m_Data.m_WaveCrashFX, transform.position, transform.forward, 4f, "Power", 2f, false);
		FXManager.Instance.AddToPool(gameObject, "Power");
	}

	private void StartCrush()
	{
		m_WaveAnimator.speed = m_Data.m_WaveCrushSpeed;
		m_WaveAnimator.SetBool("IsIdle", false);
	}

	public void OnWaveCrushed()
	{
		if (OnWaveCrush != null)
			OnWaveCrush();
	}
}
