/*
 * Status effect that grows the target to its base scale times m_ScaleMultiplier. While active, it
 * changes move speed, multiplies defence and raises dealt damage, and spawns dust FX on each
 * knight walk step. EffectDone starts Shrink rather than ending at once. Shrink waits one second,
 * scales back to the base size, reverses the speed, defence and damage changes, unsubscribes the
 * step FX and destroys the component. The reversal reads the same fields Init set, so they must
 * not change in between.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class GiantGrowthEffect : StatusEffect
{

	public float m_SpeedMultiplier;
	public float m_DamageMultiplier;
	public float m_DefenseMultiplier;
	public float m_ScaleMultiplier;

	private CharacterController m_Target;
	private KnightController m_Knight;

	private Vector3 m_BaseScale;
	/// <summary>
	/// Replaced in Init by the base scale times m_ScaleMultiplier.
	/// </summary>
	private Vector3 m_GiantScale = new Vector3(2f, 2f, 2f);

	/// <summary>
	/// Only its magnitude is used, as the MoveTowards step length of about 0.173. That equals 0.1
	/// per axis when all three axes scale together.
	/// </summary>
	private Vector3 m_GrowthSpeed = new Vector3(0.1f, 0.1f, 0.1f);


	public override void Init(StatusEffectData aData)
	{
		base.Init (aData);
		GiantGrowthEffectData data = (GiantGrowthEffectData)aData;
		m_Target = data.m_Target;
		m_SpeedMultiplier = data.m_SpeedMultiplier;
		m_DamageMultiplier = data.m_DamageMultiplier;
		m_ScaleMultiplier = data.m_ScaleMultiplier;
		m_DefenseMultiplier = data.m_DefenseMultiplier;
		m_BaseScale = m_Target.transform.localScale;
		m_GiantScale = m_BaseScale * m_ScaleMultiplier;

		StartCoroutine(Growth());
		MonoSingleton<AudioManager>.Instance.PlaySound("GiantGrowth_SFX");
		// Applied as -m_SpeedMultiplier here and given back as +m_SpeedMultiplier in Shrink.
		m_Target.ChangeMoveSpeed(-m_SpeedMultiplier);
		// Multiplied here and divided back in Shrink, with each int cast dropping any fraction.
		// Defence 10 with multiplier 2 becomes 20, then 10 again.
		m_Target.Stats.Defense = (int)((float)m_Target.Stats.Defense * m_DefenseMultiplier);
		m_Target.AddDealtDamageMultiplier(m_DamageMultiplier);
		m_Knight = m_Target.GetComponent<KnightController>();
		if(m_Knight != null)
		{
			m_Knight.OnWalkStep += SpawnStepFX;
		}
	}

	private IEnumerator Growth()
	{
		// Moves toward the giant scale (base scale times m_ScaleMultiplier) by up to 0.1 per axis
		// each step until it is reached. From (1,1,1) to (2,2,2) this takes 10 steps.
		while(m_Target.transform.localScale != m_GiantScale)
		{
			m_Target.transform.localScale = Vector3.MoveTowards(m_Target.transform.localScale, m_GiantScale, m_GrowthSpeed.magnitude);
			yield return new WaitForSeconds(Time.deltaTime);
		}
		yield return null;
	}

	private IEnumerator Shrink()
	{
		yield return new WaitForSeconds(1.0f);
		MonoSingleton<AudioManager>.Instance.PlaySound("GiantGrowth_SFX_V2");
		// Moves back toward the base scale by up to 0.1 per axis each frame while larger than it.
		// (2,2,2) back to (1,1,1) takes 10 frames.
		while(m_Target.transform.localScale.magnitude > m_BaseScale.magnitude)
		{
			m_Target.transform.localScale = Vector3.MoveTowards(m_Target.transform.localScale, m_BaseScale, m_GrowthSpeed.magnitude);
			yield return null;
		}
		if(m_Knight != null)
		{
			m_Knight.OnWalkStep -= SpawnStepFX;
		}
		m_Target.ChangeMoveSpeed(m_SpeedMultiplier);
		m_Target.Stats.Defense = (int)((float)m_Target.Stats.Defense/(float)m_DefenseMultiplier);
		m_Target.AddDealtDamageMultiplier(-m_DamageMultiplier);
		// Removes only this component; the target keeps its restored scale and stats.
		Destroy(this);
	}

	/// <summary>
	/// Runs on each knight walk step while the growth is active and plays a dust FX from the Power
	/// pool at the character's position.
	/// </summary>
	public void SpawnStepFX()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERICPOUND_DUST, transform.position, Vector3.zero, 1,"Power");

	}

	protected override void EffectDone()
	{
		StartCoroutine(Shrink());
	}
}
