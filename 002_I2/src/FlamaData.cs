/*
 * Inspector-tuned settings for the boss's attacks, grouped by attack: fireball, reinforcements,
 * fire traps, fire storm, inferno, laser beam, flying, death effects and phases. The other classes
 * here read some of them directly; FlamaFireball, for example, reads m_FireballAOEDmgBoost on each
 * explosion. These are Unity-serialized public fields, so the initial values are only defaults and
 * values set on the asset replace them.
 */
using UnityEngine;
using FrimaEngine;

public class FlamaData : EnemyData 
{
	// Fire ball
	public float m_FireballAngle = 20;
	public float m_FireballSpeed;
	public float m_FireballAOERadius;
	/// <summary>
	/// FlamaFireball divides distance by radius times this value, so larger values soften the
	/// falloff. With radius 3 and boost 5, a knight 3 away loses 3 / 15 = 20% of max damage. A
	/// value of 0 makes that fireball deal 0 damage.
	/// </summary>
	public float m_FireballAOEDmgBoost = 5;
	public RData m_FireballRData;
	public RData m_FireballImpactRData;

	// Reinforcement
	public int m_ReinforcementMaxAmount = 4;
	public float m_ReinforcementSpawnMinZ;
	public float m_ReinforcementSpawnMaxZ;

	// FireTrap
	public float m_FireTrapsPortalDuration = 3f;
	public float m_FireTrapsLandingXSpan = 4f;
	public float m_FireTrapsLandingZSpan = 3f;
	public float m_FireTrapsAutoExplodeDelay = 7f;
	// FireTrap RData
	public RData m_FireTrapPortalRData;
	public RData m_FireTrapFireballRData;
	public RData m_FireTrapTrapRData;
	public RData m_FireColumnRData;
	public RData m_ShieldRData;

	// Fire Storm
	public float m_FireStormBallInitialY = 10f;
	public float m_FireStormBallAOERadius = 1f;
	public float m_FireStormBallXSpan = 12f;
	public float m_FireStormBallZSpan = 5f;

	// Inferno
	public float m_InfernoWarningDelay = 2f;
	public float m_InfernoLaunchXOffsetFromCenter = 20f;
	public float m_InfernoLaunchZOffsetFromCenter = 4f;
	public float m_InfernoMaxDist = 30f;
	public float m_InfernoSpeed = 4f;
	// Inferno RData
	public RData m_InfernoRData;

	// LaserBeam
	public float m_LaserBeamLaserDelay = 3f;
	public float m_LaserBeamChargedAttackThrowDelay = 5f;
	public float m_LaserBeamChargedAttackSpeed = 5f;
	public float m_LaserBeamChargedAttackAOERadius = 3f;
	/// <summary>
	/// An int count, unlike the float timings and spans around it.
	/// </summary>
	public int m_LaserBeamNBLaser = 10;
	public float m_LaserBeamXSpan = 12f;
	public float m_LaserBeamZSpan = 5f;
	public float m_LaserBeamSpeed = 4f;
	public float m_LaserBeamFireHitDelay = 4f;
	public float m_LaserBeamFireDuration = 5f;
	// LaserBeam RData
	public RData m_LaserbeamRData;
	public RData m_LaserbeamChargeRData;

	// Flying
	public float m_FlyingSinSpeed = 1f;
	public float m_FlyingSinAmplitude = 2f;
	public RData m_FlyingFireHeadRData;
	public RData m_FlyingFireTrailRData;

	// Death
	public RData m_DeathExplosionRData;
	public RData m_DeathRocketRData;
	public RData m_DeathSmokeRData;
	public RData m_DeathSparksRData;

	public RData m_FireShield;

	// Phases
	public FlamaPhase[] m_Phases;
}
