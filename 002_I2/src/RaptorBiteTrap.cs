/*
 * A single trap that snaps on colliders from one physics layer. Start caches the child Animation's
 * states in order. OnTriggerEnter then plays the close clip, queues a snap effect 0.2 s later at
 * the collider, and deals blue damage computed from the shared Raptor Bite data.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class RaptorBiteTrap : UnityBehaviour
{
	private const int TRAP_CLOSE_CLIP_IDX = 1;

	public GameObject m_RaptorMesh;

	private Animation m_Animation;

	private List<AnimationState> m_AnimStates = new List<AnimationState>();

	/// <summary>
	/// Read once when the component is constructed, from the same data the power loads.
	/// </summary>
	private RaptorBiteData m_RaptorBiteData = PowerUtil.GetPowerData(EPower.RAPTOR_BITE) as RaptorBiteData;

	private void Start()
	{
		m_Animation = GetComponentInChildren<Animation>();
		foreach (AnimationState item in m_Animation)
		{
			m_AnimStates.Add(item);
		}
	}

	private void OnTriggerEnter(Collider aCol)
	{
		// Layer bit test: 1 << layer is ANDed with 0x10000, so only colliders on layer 16 pass.
		if (((1 << aCol.gameObject.layer) & 0x10000) != 0)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("RaptorBite_Hit");
			// Index 1 is the second state collected in Start, so the Animation needs at least two
			// clips.
			m_Animation.Play(m_AnimStates[1].name);
			StartCoroutine(PlaySnapAnim(aCol));
			HitableObject component = aCol.gameObject.GetComponent<HitableObject>();
			HitData hitData = new HitData(PowerUtil.GetDamage(m_RaptorBiteData.m_FlatBaseDamage, m_RaptorBiteData.m_AttackPowerPercent, EPowerColor.BLUE), null, EPowerColor.BLUE);
			// Damage lands only on objects carrying HitableObject; the sound, close clip and snap
			// effect play either way.
			if (component != null)
			{
				component.ReceiveHit(hitData);
			}
		}
	}

	private IEnumerator PlaySnapAnim(Collider aCol)
	{
		yield return new WaitForSeconds(0.2f);
		MonoSingleton<FXManager>.Instance.PlayFX(m_RaptorBiteData.m_SnapFX, aCol.transform.position, Vector3.zero, 1f, "Power");
	}

	public void ShowRaptor(bool aShow)
	{
		m_RaptorMesh.SetActive(aShow);
	}
}
