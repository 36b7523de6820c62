/*
 * Serialized tuning for the vehicle boss: shared FX references, hit rates and offsets, plus one
 * BeastMasterVehiclePhase row per phase, which BeastMasterVehicle indexes by its current phase 0
 * to 2.
 */
using UnityEngine;
using FrimaEngine;

public class BeastMasterVehicleData : EnemyData
{
	[System.Serializable]
	public struct BeastMasterVehiclePhase
	{
		/// <summary>
		/// A fraction of max HP, compared with HP divided by MaxHP; only rows 1 and 2 are read for
		/// this.
		/// </summary>
		public float m_MaxHP; //Phase change below this HP
		public bool m_EnableClapperAttack;
		public float m_ClapperDelay;
		public bool m_EnableFireBeam;
		public float m_FireBeamDelay;
		public float m_FireBeamDuration;
		public bool m_EnableCatapultAttack;
		public int m_MaxNbEnemiesOnField;
        public RandomEnemySpawner.BeastMasterPillarSpawnSetup[] m_CatapultSpawnSetup;
		public bool m_EnableFireBreath;
		public float m_FireBreathDelay;
		public float m_FireBreathDuration;
		public bool m_EnableXBombs;
		public float m_XBombsDelay;
		public int m_XBombsCount;
		public float m_XBombsRange;

		public float m_OverdriveDuration;
		public float m_OverdriveDmgMultiplier;
    }
	

    public RData m_FireBreathCharge;
    public RData m_FireBreathFire;
    public RData m_FireBeamCharge;
    public RData m_FireBeamBeam;
    public RData m_ClawImpact;
    public RData m_KnockbackFX;

	
    public RData m_CatapultProjectile;

    public RData m_BeastMasterVehicle_Death;

    public RData m_BeastMasterVehicle_DeathTrail;
    public float m_FireBeamHitFrequency;
    public float m_FireBreathHitFrequency;
	/// <summary>
	/// Horizontal offset from screen center for catapult targets, applied on alternate sides.
	/// </summary>
	public float m_CatapultDeltaX;
	public float m_ClapperAttackSpeedMult;
	public BeastMasterVehiclePhase[] m_Phases;
}
