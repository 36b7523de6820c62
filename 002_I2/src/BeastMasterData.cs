/*
 * Holds the configuration a BeastMaster reads at setup: effect resources, the projectile range and
 * an array of phases. Each phase switches attacks on or off and sets how many seconds accumulate
 * before each one fires; BeastMaster moves from phase 0 to 1 to 2 by comparing its HP fraction
 * against the next phase's m_MaxHP.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class BeastMasterData : EnemyData
{
    public RData m_Arrow;
    public RData m_ArrowImpact;
    public RData m_ArrowShoot;
    public RData m_GloblinAttack;
    public RData m_GloblinCasting;
    public RData m_DeathFX;
    public float m_ProjectileRange;
    public BeastMasterPhase[] m_Phases;

    [Serializable]
    public struct BeastMasterPhase
    {
        [Header("Phase Percentage")]
        public float m_MaxHP;

        [Header("Attack Stats")]
        public bool m_EnableShoot;
        public float m_ShootDelay;
        /// <summary>
        /// ShootFromAnim uses this as an index bound into m_ShotGuides, so it must not exceed the
        /// number of shot guides.
        /// </summary>
        public int m_BulletsCount;

        public bool m_EnablePillar;
        public float m_PillarDelay;
        /// <summary>
        /// Copied into the spawner's m_SpawnSetup when a pillar is spawned.
        /// </summary>
        public RandomEnemySpawner.BeastMasterPillarSpawnSetup[] m_PillarSpawnSetup;

        public bool m_EnableDynamite;
        public float m_DynamiteDelay;
        public int m_BigDynamiteCount;
        public int m_SmallDynamiteCount;

        public bool m_EnableVortex;
        public float m_VortexDelay;
        public float m_VortexDuration;
        public float m_VortexSpeed;
    }
}
