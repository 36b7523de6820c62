	/*
	 * Scene anchors for parenting tail and perfume effects, plus the samplers for chase range and
	 * tail hits.
	 */
	using FrimaEngine;
	using UnityEngine;

	public class WhiparellaVisualReference : EnemyVisualReference
	{
		public Transform m_TailJoint;
		public Transform m_ToxicPerfumePosition;
		public CollisionSampler m_DistanceCollisionSampler;
		public CollisionSampler m_TailSlashCollisionSampler;
	}
