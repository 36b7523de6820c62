	/*
	 * Tuning data read by Whiparella: phase HP thresholds, effect resources with their durations,
	 * and attack cooldowns and counts. Fear Storm timing and the fatigue length live in
	 * m_FearStormData.
	 */
	using FrimaEngine;

	public class WhiparellaData : EnemyData
	{
		/// <summary>
		/// Indexed by the current phase. Each value is a fraction of max HP, so 0.5 starts the next
		/// phase below half HP.
		/// </summary>
		public float[] m_MinimumPhaseHpPercentage;

		public RData m_AttackGlow = null;
		public float m_AttackGlowFXDuration = 8f;

		public RData m_DeathFX = null;
		public float m_DeathFXDuration = 10f;

		public RData m_ToxicPerfume = null;
		public float m_ToxicPerfumeHitFrequency = 0.5f;
		public float m_ToxicPerfumeDuration = 8f;
		public float m_ToxicPerfumeStartDelay = 1f;

		public RData m_TailSlash = null;
		public float m_TailSlashCooldownTime = 3f;
		public RData m_TailSlashImpact = null;
		public float m_TailSlashImpactFXDuration = 5f;
        public float m_TailSlashSoundDelay = 1f;

        public RData m_OrbOfFear = null;
		public OrbOfFearData m_OrbOfFearData;
		public float m_OrbOfFearCooldownTime = 15f;
		public int m_OrbsOfFearCount = 3;

		public RData m_WallOfFear = null;
		public WallOfFearData m_WallOfFearData;
		public float m_WallOfFearCooldownTime = 15f;

		public RData m_FearStorm = null;
		public FearStormData m_FearStormData;
	}
