/*
 * Tunable settings for the chicken power, read by ChickenPowerPower and by each ChickenPowerEgg it
 * drops.
 */
using FrimaEngine;
using UnityEngine;

public class ChickenPowerData : PowerData
    {
        [FrimaTip("VFX and MESH")]
        public RData m_FXAura;
        public RData m_FXEgg;
        public RData m_FXExplosion;

        [FrimaTip("HITABLEOBJECT")]
        public CharacterController m_Caster;

        [FrimaTip("EXPLOSION ZONE")]
        public float m_ExplosionRadius = 2f;
        /// <summary>
        /// Radius around the caster in which eggs land; m_ExplosionRadius is copied into each egg's
        /// own data.
        /// </summary>
        public float m_RainRadius = 4f;

        [FrimaTip("DAMAGE")]
        public int m_ExplosionFlatBaseDamage = 50;
        public float m_ExplosionAttackPowerPercent = 125f;

        [FrimaTip("SPAWN CONFIG")]
        public float m_IntervalSummon = 0.5f;

        [FrimaTip("STATUS")]
        public float m_SpeedModifierAttackPowerPercent = 0.25f;
        public float m_AttackModifierAttackPowerPercent = 0.25f;
        public float m_PoisonDuration = 5f;


        [FrimaTip("POULET CONFIG")]
        public int m_LegNumber = 2;
        public float m_HealPerChickenLeg = 0.15f;    // % of total hp
    }
