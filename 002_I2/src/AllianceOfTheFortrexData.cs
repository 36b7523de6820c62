/*
 * Tunables for the fortrex power: effect references, firing period, aim spread, bullet damage and
 * speed, aim speed and spawn offsets.
 */
using UnityEngine;
using FrimaEngine;



    public class AllianceOfTheFortrexData : PowerData
	{
        /// <summary>
        /// Set at cast time rather than in the inspector; bullets use it as the source of their
        /// hits.
        /// </summary>
        [HideInInspector]
        public CharacterController m_Caster = null;

		public RData m_FX_Explosion	   = null;
		public RData m_FX_Projectile   = null;
		public RData m_FX_Shot         = null;
		public RData m_FX_Smokes       = null;
		public RData m_FX_Fortrex      = null;
		public RData m_SmokeFX	 	   = null;

        public float m_ShootFrequency = 0.5f;

        public float m_SpreadRadius = 2.0f;

		public int m_AttackFlatBaseDamage = 10;
		
		public float m_AttackPowerPercentDamage = 15.0f;

		public float m_BulletExplosionRadius = 1.0f;
		public float m_BulletSpeed = 2.0f;
		public float m_CanonMoveSpeed = 5.0f;
		public Vector3 m_SmokeSpawnPositionOffset = new Vector3(13,0,-15);
		public Vector3 m_FortrexSpawnPositionOffset = new Vector3(13,0,-15);
	};
