/*
 * Trap placed by the Zap Zap power. When a collider on layer 16 enters, the trap plays its close
 * animation and snap light, and deals blue damage scaled by the power's attack percent. If the
 * target survives, it also attaches an electric gate FX, paralyzes the target and plays a hit FX.
 * The light switches off 1.2 seconds later.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System.Collections.Generic;

public class Trap : MonoBehaviour {

	public GameObject		m_TrapSpawnHolder;
	public GameObject		m_Snap_Light;


	Animation				m_Animation;
	float					m_Diameter;
	List<AnimationState>	m_AnimStates = new List<AnimationState>();
	/// <summary>
	/// The power data is read once, when the component is created.
	/// </summary>
	ZapZapData				m_ZapZapData = PowerUtil.GetPowerData(EPower.ZAP_ZAP) as ZapZapData;

	const int TRAP_CLOSE_CLIP_IDX = 1;

	// Use this for initialization
	void Start () {
		m_Animation = GetComponent<Animation>();
		// States are collected in enumeration order. TRAP_CLOSE_CLIP_IDX 1 picks the second one,
		// so the Animation needs at least two clips.
		foreach (AnimationState state in m_Animation)
		{
			m_AnimStates.Add(state);
		}
	}

	void OnTriggerEnter(Collider aCol)
	{
		// The bitwise AND is nonzero only when the collider's layer is 16.
		if ((1 << aCol.gameObject.layer & 1 << 16) != 0)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("Hit_SFX", 1.0f, 0f, 0f);
			m_Animation.Play(m_AnimStates[TRAP_CLOSE_CLIP_IDX].name);
			m_Snap_Light.SetActive(true);
			HitableObject hit = aCol.gameObject.GetComponent<HitableObject>();
			// The damage is computed once per entry from the data's attack percent and is always
			// blue.
			HitData hitData = new HitData(PowerUtil.GetDamage(0, m_ZapZapData.m_ZapZap_AttackPowerPercent, EPowerColor.BLUE), null, EPowerColor.BLUE);

			if(hit != null)
			{
				hit.ReceiveHit(hitData);
				if(!hit.IsDead ())
				{
					AddElectricGate(aCol);

					ApplyFreeze(hit.gameObject.GetComponent<CharacterController>());
					// The hit FX lifetime uses the raw paralyzed duration, while the freeze
					// duration passes through PowerUtil.GetEffect.
					MonoSingleton<FXManager>.Instance.PlayFX(m_ZapZapData.m_ZapZap_Hit, aCol.transform.position,Vector3.zero, m_ZapZapData.m_ParalyzedDuration, "Power");
				}
			}
			// Runs even when the collider has no HitableObject, so the light still switches off.
			StartCoroutine(DisableSnapLight());
		}
	}

	IEnumerator DisableSnapLight()
	{
		yield return new WaitForSeconds(1.2f);
		m_Snap_Light.SetActive(false);
	}

	void ApplyFreeze(CharacterController aEnemy)
	{
		// Init runs only when AddStatusEffect returns an effect; a null return leaves the enemy
		// without paralysis.
		ParalyzedEffect status = aEnemy.AddStatusEffect<ParalyzedEffect>(false);
		StatusEffectData aData = new StatusEffectData();
		aData.m_Duration = PowerUtil.GetEffect(m_ZapZapData.m_ParalyzedDuration, m_ZapZapData.PowerColor);
		aData.m_StatusClass = typeof(ParalyzedEffect);
		aData.m_Color = Color.white;
		if (status!=null)
		{
		status.Init(aData);
		}
	}

	private void AddElectricGate(Collider aCol)
	{
		GameObject electricGate = MonoSingleton<FXManager>.Instance.PlayFX(m_ZapZapData.m_ZapZap_ElectricGate, m_ZapZapData.m_GateFXDuration, "Power", m_ZapZapData.m_GateFXFadeAt).gameObject;
		// The gate is initialized with the trap's spawn holder and the object that was hit.
		electricGate.GetComponent<UltraArmorActivateGate>().Init(m_TrapSpawnHolder, aCol.gameObject);
	}
}
