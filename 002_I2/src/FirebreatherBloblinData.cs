/*
 * Editor-tuned cooldowns (seconds, counted down by frame time), ranges compared against world
 * distance, and effect references for the fire-breathing enemy, plus the visual anchors its
 * attacks spawn from.
 */
using UnityEngine;
using FrimaEngine;

public class FirebreatherBloblinData : EnemyData 
{
	// EDITOR PARAMETERS -----------------------------------------------------------
	public float m_DragonBreathCooldown;
	public float m_RangedAttackCooldown;
	public float m_DragonBreathStartRange;
	public float m_DragonBreathDuration;
	public float m_RangedAttackRange;
	public float m_FireBallBallisticHeight;

	public float m_DragonBreathHitFrequency; // lower = faster
	public RData m_DragonBreathFire;
	public RData m_DragonBreathGlow;
	public RData m_DragonBreathMouthLight;

}

public class FirebreatherBloblinVisualReference : EnemyVisualReference {

	public Transform m_FireBallMouth;
	/// <summary>
	/// Each mouth object must carry a FireBreathAttack component, because setup fetches it from
	/// there.
	/// </summary>
	public GameObject m_FireBreathMouth1;
	public GameObject m_FireBreathMouth2;
	public GameObject m_FireBreathMouth3;
	public Transform m_GlowPos;
	public GameObject m_WalkTrail;
}
