/*
 * Drives one clone spawned by Formation of Fortitude. Init copies the power data, builds a single
 * HitData, subscribes to the caster's OnAttack event and starts two coroutines at once. SpawnClone
 * hides the visuals, waits, then dissolves them in. UnspawnClone waits the power duration,
 * dissolves them out and sets the fade-done flag that the power polls. Until unspawning starts,
 * Update copies the caster's facing and running state, and each caster attack triggers the clone's
 * attack animation. Melee samples and arrow hits both apply the same HitData, and OnEnterPool
 * removes the event subscription that CloneSetup adds.
 */
using FrimaEngine;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FormationOfFortitudeClone : MonoBehaviour, IPoolableObject, IArcher
{
	/// <summary>
	/// Dissolve moves 2 units per second, so a full sweep between -1 and 1 takes about one second.
	/// </summary>
	private const float DISSOLVE_SPEED = 2.0f;
	private const float WAIT_FOR_SPAWN_FX = 0.9f;
	private const float UNSPAWN_FX_LIFETIME = 4.0f;
	private const float UNSPAWN_FX_KILL_START_TIME = 2.0f;

	public CollisionSampler m_HitCollider;

	private Animator m_Animator;
	private Animator m_ParentAnimator;
	private KnightController m_Caster;
	private FormationOfFortitudeData m_Data;
	private HitData m_HitData;
	private AudioSource m_AudioSource;
	private Renderer[] m_Renderers;

	/// <summary>
	/// Power duration plus the data's particle fade margin; used as the glow FX lifetime.
	/// </summary>
	private float m_RealDuration;
	private float m_PowerDuration;
	private bool m_IsRunning;
	private bool m_IsAttacking;
	/// <summary>
	/// True while unspawning; it stops facing and run syncing and blocks arrow firing.
	/// </summary>
	private bool m_IsDone;
	/// <summary>
	/// Set when the dissolve-out finishes; the power reads it through GetFadeDone.
	/// </summary>
	private bool m_FadeDone;

	/// <summary>
	/// Both coroutines start together, so the unspawn wait counts from Init, not from the end of
	/// the spawn fade.
	/// </summary>
	public void Init(FormationOfFortitudeData aData)
	{
		CloneSetup(aData);
		CreateHitData();
		StartCoroutine(SpawnClone());
		StartCoroutine(UnspawnClone());
	}

	private void Update()
	{
		// Once unspawning starts, the clone stops following the caster's facing and run state.
		if (!m_IsDone && m_Caster != null)
		{
			transform.forward = m_Data.m_Caster.transform.forward;
			SetRunning();
		}
	}

	public void OnEnterPool()
	{
		transform.rotation = Quaternion.identity;
		transform.position = Vector3.zero;
		// Removes the OnAttack subscription added in CloneSetup; without it a pooled clone would
		// keep receiving attack triggers.
		m_Caster.OnAttack -= OnAttack;
	}

	private void SetRunning()
	{
		m_IsRunning = m_ParentAnimator.GetBool("IsRunning");
		m_Animator.SetBool("IsRunning", m_IsRunning);
	}

	private void CloneSetup(FormationOfFortitudeData aData)
	{
		ToggleCloneActive(true);
		m_Data = aData;
		// The caster is cast to KnightController; the event subscription and FireArrow both use
		// this reference.
		m_Caster = m_Data.m_Caster as KnightController;
		m_Animator = GetComponent<Animator>();
		m_ParentAnimator = m_Data.m_Caster.GetComponent<Animator>();

		m_IsRunning = m_ParentAnimator.GetBool("IsRunning");
		// UnspawnClone waits this long before fading the clone out.
		m_PowerDuration = PowerUtil.GetDuration(m_Data.Duration, EPowerColor.BLUE);
		m_IsDone = false;
		m_FadeDone = false;

		m_RealDuration = m_PowerDuration + m_Data.m_WaitingTimeFadeParticules;
		m_Renderers = GetComponentsInChildren<Renderer>();
		m_Caster.OnAttack += OnAttack;
	}

	private void CreateHitData()
	{
		// Damage is computed once here from the flat base damage and the attack power percent, so
		// every melee and arrow hit from this clone deals the same value.
		m_HitData = new HitData(PowerUtil.GetDamage(m_Data.m_FlatBAseDamage, m_Data.m_AttackPowerPercent,
			EPowerColor.BLUE), m_Caster, EPowerColor.NONE);
	}

	private void OnMeleeHit()
	{
		if (m_HitCollider != null)
		{
			List<GameObject> touchedEnemies = m_HitCollider.GetCollisions(LayerMaskConstants.ENEMY);

			for (int i = 0; i < touchedEnemies.Count; i++)
			{
				HitableObject enemy = touchedEnemies[i].GetComponent<HitableObject>();

				enemy.ReceiveHit(m_HitData);
			}
		}
	}

	private void OnAttack()
	{
		m_Animator.SetTrigger("Attack");
	}

	/// <summary>
	/// Fires only while not unspawning, so shots that complete during the fade-out are dropped.
	/// </summary>
	public void OnShotMotionComplete()
	{
		if (!m_IsDone)
			FireArrow();
	}

	private void FireArrow()
	{
		// Arrow speed comes from the caster's own data, and the spawn point comes from this
		// clone's AaronVisualReference.
		AaronData aaronData = m_Caster.GetData() as AaronData;
		AaronVisualReference aaronVisual = GetComponent<AaronVisualReference>();

		AaronArrow arrow = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AaronArrow, 0f, "Power").GetComponent<AaronArrow>();

		arrow.gameObject.SetActive(false);
		arrow.Fire(this, aaronVisual.m_ArrowSpawnReference.position, transform.forward, aaronData.m_ArrowSpeedInMeterPerSecond, false);
	}

	public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
	{
		foreach (GameObject enemy in aEnemyList)
		{
			enemy.GetComponent<HitableObject>().ReceiveHit(m_HitData);
		}

		// Piercing arrows keep flying after a hit; other arrows end at once.
		if (!aArrow.IsPearcingArrow)
			aArrow.OnArrowDied();
	}

	private IEnumerator UnspawnClone()
	{
		yield return new WaitForSeconds(m_PowerDuration);

		GameObject unspawnFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_UnspawnClonFX,
			transform.position, Vector3.zero, FormationOfFortitudeClone.UNSPAWN_FX_LIFETIME, "Power",
			FormationOfFortitudeClone.UNSPAWN_FX_KILL_START_TIME).gameObject;
		// Parented so the unspawn FX follows the clone.
		unspawnFX.transform.parent = transform;
		
		m_IsDone = true;
		// Forces the run animation off, since Update no longer syncs it.
		m_Animator.SetBool("IsRunning", false);

		float dissolve = 1f;
		// Goes from 1 down past -1 at DISSOLVE_SPEED: a span of 2 at 2 per second is about one
		// second of frames.
		while (dissolve > -1f)
		{
			dissolve -= Time.deltaTime * DISSOLVE_SPEED;
			foreach (Renderer r in m_Renderers)
			{
				r.material.SetFloat("_Dissolve", dissolve);
			}

			yield return null;
		}

		m_FadeDone = true;
		ToggleCloneActive(false);
	}

	private IEnumerator SpawnClone()
	{
		GameObject glowFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_CloneGlowFX, transform.position,
			Vector3.zero, m_RealDuration, "Power", PowerUtil.GetDuration(m_Data.Duration, EPowerColor.BLUE)).gameObject;
		glowFX.transform.parent = transform;
		// Visuals stay hidden while the glow FX plays for WAIT_FOR_SPAWN_FX seconds.
		ToggleCloneActive(false);

		yield return new WaitForSeconds(FormationOfFortitudeClone.WAIT_FOR_SPAWN_FX);

		ToggleCloneActive(true);

		float dissolve = -1f;
		while (dissolve < 1f)
		{
			dissolve += Time.deltaTime * DISSOLVE_SPEED;
			foreach (Renderer r in m_Renderers)
			{
				r.material.SetFloat("_Dissolve", dissolve);
			}

			yield return null;
		}

		m_IsDone = false;
	}

	/// <summary>
	/// Only children named VisualParent are toggled. The clone's own GameObject stays active, which
	/// keeps its coroutines running, since Unity stops coroutines on a deactivated object.
	/// </summary>
	private void ToggleCloneActive(bool aToggle)
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.name == "VisualParent")
			{
				child.gameObject.SetActive(aToggle);
			}
		}
	}

	public bool GetFadeDone()
	{
		return m_FadeDone;
	}

	public void OnExitPool()
	{

	}

	private void PlayFootStep()
	{

	}

	protected virtual void OnAttackDone()
	{

	}
}
