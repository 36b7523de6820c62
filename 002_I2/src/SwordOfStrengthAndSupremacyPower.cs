/*
 * Drops a sword from the sky and turns its landing into a buff zone. UnleashPower spawns the sword
 * and starts the timing coroutine. Update moves the sword down each frame until it passes
 * m_SwordDepthInGround, then spawns the explosion, whose sphere collider and EffectZone carry a
 * damage-dealt status and a critical-damage status. The coroutine lights the sword's circuit
 * children, waits out the duration, dissolves the sword, switches the zone's collider off and
 * calls OnPowerDone. m_SwordStarted is the flag that stops the fall logic after landing.
 */
using FrimaEngine;
using System.Collections;
using UnityEngine;

public class SwordOfStrengthAndSupremacyPower : Power
{
	private const string POWER_SOUND = "Power_SwordOfStrengthAndSupremacy";
	private const string SWORD_HITS_GROUND_SOUND = "SwordOfStrengthAndSupremacy_SwordHitsGround";
	private const string SWORD_ZAPS_OUT_SOUND = "SwordOfStrengthAndSupremacy_SwordZapsOut";

	private GameObject m_Sword_FXGO;
	private GameObject m_Explosion_FXGO;
	private SwordOfStrengthAndSupremacyData mTypedPowerData;

	private AudioSource m_SwordLoopingSound;
	private bool m_SwordStarted;
	private float m_CircuitsDelayFX; //prevents circuits to be played before sword hits ground

	private Vector3 m_SwordPosition; //temporarly set to make sword continuously go down until hits ground
	private Vector3 m_ExplosionPos;

	private SphereCollider m_SphereCollider;

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SWORD_OF_STRENGTH_AND_SUPREMACY) as SwordOfStrengthAndSupremacyData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SWORD_OF_STRENGTH_AND_SUPREMACY, UnleashPower);
	}

	public override void UnleashPower()
	{
		m_SwordLoopingSound = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform);

		// The sword lives for the duration plus the animation delay plus the particle fade wait,
		// and starts fading once the first two have passed. For example, with an 8 s duration, a 2
		// s delay and a 1 s fade wait, it lives 11 s and starts fading at 10 s.
		float time = GetDuration() + mTypedPowerData.m_SwordAnimationDelay + mTypedPowerData.m_WaitingTimeFadeParticules;
		m_SwordPosition = new Vector3(0, mTypedPowerData.m_StartingHeight, 0);
		m_Sword_FXGO = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_Sword_FX, mCaster.transform.position + m_SwordPosition, Vector3.zero,
																time, "Power", GetDuration() + mTypedPowerData.m_SwordAnimationDelay, false).gameObject;	

		// Sets _Dissolve to 1 on the same renderer that FadeEffectAfterTime later counts down to
		// 0.
		ResetDissolve();
		StartCoroutine("PowerDuration", GetDuration() + mTypedPowerData.m_SwordAnimationDelay);
	}

	private void Update()
	{
		// Runs only between spawn and landing; once m_SwordStarted is set, the sword stays where
		// it stopped.
		if (m_Sword_FXGO && !m_SwordStarted)
		{
			SwordFallsFromSky();
		}
	}
	
	private void SwordFallsFromSky()
	{
		if (m_Sword_FXGO.transform.position.y >= mTypedPowerData.m_SwordDepthInGround)
		{
			m_CircuitsDelayFX += Time.deltaTime;

			// x and z follow the sword's current spot, but y counts down from m_StartingHeight as
			// a world height after the first step. With heights 5 and -2 at 20 units per second,
			// the fall takes about 7 / 20 = 0.35 s, which is the time gathered in
			// m_CircuitsDelayFX.
			m_SwordPosition.x = m_Sword_FXGO.transform.position.x;
			m_SwordPosition.y -= mTypedPowerData.m_SwordFallingSpeed * Time.deltaTime;
			m_SwordPosition.z = m_Sword_FXGO.transform.position.z;

			m_Sword_FXGO.transform.position = m_SwordPosition;
		}
		else
		{
			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SWORD_HITS_GROUND_SOUND, mCaster.transform);

			// Subtracting the negative depth and adding 1 puts the explosion about one unit above
			// ground level: a sword stopped near y = -2 gives -2 + 2 + 1 = 1.
			m_ExplosionPos = new Vector3(m_Sword_FXGO.transform.position.x,
											   m_Sword_FXGO.transform.position.y - mTypedPowerData.m_SwordDepthInGround + 1,
											   m_Sword_FXGO.transform.position.z);
			float time = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

			m_Explosion_FXGO = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_Explosion_FX, m_ExplosionPos, Vector3.zero,
																		time, "Power", GetDuration(), false).gameObject;
			// m_SphereCollider is assigned only here, and the coroutine later disables it, so the
			// sword must land before the coroutine reaches its end.
			CreateBuffZone();
			m_SwordStarted = true;
		}	
	}

	private void CreateBuffZone()
	{		
		// The explosion effect must carry a SphereCollider and an EffectZone; the collider becomes
		// the buff area, with radius m_BuffRange.
		m_SphereCollider = m_Explosion_FXGO.GetComponent<SphereCollider>();
		m_SphereCollider.radius = mTypedPowerData.m_BuffRange;
		m_SphereCollider.enabled = true;

		var zone = m_Explosion_FXGO.GetComponent<EffectZone>();

		// The damage-dealt status carries the multiplier and the glow effect, is pooled under
		// "Power", and is applied through the DamageDealtModifier class.
		var damageDealtEffect = new DamageDealtModifierEffectData();

		if (damageDealtEffect != null)
		{
			damageDealtEffect.m_Caster = mCaster.gameObject;
			damageDealtEffect.DamageMultiplier = mTypedPowerData.m_DamageMultiplier;
			damageDealtEffect.m_pool = "Power";
			damageDealtEffect.m_FX = mTypedPowerData.m_Glow_FX;
			damageDealtEffect.m_StatusClass = typeof(DamageDealtModifier);
		}

		// The critical status adds m_CritDamageMultiplier to critical damage through
		// CriticalModifierEffect; both statuses are registered on the same zone.
		var criticalModifierEffect = new CriticalModifierEffectData();

		if (criticalModifierEffect != null)
		{
			criticalModifierEffect.m_Caster = mCaster.gameObject;		
			criticalModifierEffect.m_CriticalDamageBonus = mTypedPowerData.m_CritDamageMultiplier;
			criticalModifierEffect.m_StatusClass = typeof(CriticalModifierEffect);
				
			zone.AddStatus(damageDealtEffect);
			zone.AddStatus(criticalModifierEffect);
		}
	}

	private IEnumerator PowerDuration(float a_Duration)
	{
		// Children named "SwordCircuits_IN" are turned on after this wait and turned off again
		// once the duration is over.
		yield return new WaitForSeconds(m_CircuitsDelayFX);
		foreach (Transform child in m_Sword_FXGO.transform)
		{
			if (child.name == "SwordCircuits_IN")
			{
				child.gameObject.SetActive(true);
			}
		}

		// a_Duration is the power duration plus the animation delay, so the buff outlasts the base
		// duration by that delay.
		yield return new WaitForSeconds(a_Duration);

		m_SwordLoopingSound.Stop();

		StartCoroutine(FadeEffectAfterTime());
		
		foreach (Transform child in m_Sword_FXGO.transform)
		{
			if (child.name == "SwordCircuits_IN")
			{
				child.gameObject.SetActive(false);
			}
		}
		


		// The collider stays enabled through the particle fade wait, after which the zap sound
		// plays and the collider turns off.
		yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeFadeParticules);

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SWORD_ZAPS_OUT_SOUND, mCaster.transform);

		m_SphereCollider.enabled = false;

		OnPowerDone();
	}

	private void ResetDissolve()
	{
		// Only the first MeshRenderer found under the sword is touched, both here and in the fade.
		MeshRenderer renderer = m_Sword_FXGO.GetComponentInChildren<MeshRenderer>();
		float dissolve = 1;
		
		foreach (Material material in renderer.materials)
		{
			material.SetFloat("_Dissolve", dissolve);
		}
	}

	private IEnumerator FadeEffectAfterTime()
	{
		MeshRenderer renderer = m_Sword_FXGO.GetComponentInChildren<MeshRenderer>();
		float dissolve = 1;

		// Lowers _Dissolve by one per second, so the fade takes about one second whatever the
		// power's duration.
		while (dissolve > 0)
		{
			dissolve -= Time.deltaTime;
			foreach (Material material in renderer.materials)
			{
				material.SetFloat("_Dissolve", dissolve);
			}

			yield return null;
		}
	}
}
