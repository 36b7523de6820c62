/*
 * Expanding trigger sphere that paralyzes the enemies it reaches in front of it. Update grows the
 * collider radius by m_ScalingSpeed per second, capped at m_MaxRadius, and OnExitPool resets the
 * radius to m_StartRadius so the wave can be reused.
 */
using UnityEngine;
using FrimaEngine;

public class HawkHollerWave : MonoBehaviour, IPoolableObject {
	public float m_StartRadius;
	public float m_MaxRadius;
	public float m_ScalingSpeed;

	public SphereCollider m_Collider;
	private float m_Duration;

	public float Duration {
		set {
			m_Duration = value;
		}
	}

	public float m_FxAngleTolerance = 45.0f;

	public void OnEnterPool() {
	}

	public void OnExitPool() {
		m_Collider.radius = m_StartRadius;
	}

	void Update() {
		m_Collider.radius += m_ScalingSpeed * Time.deltaTime;
		m_Collider.radius = Mathf.Min(m_Collider.radius, m_MaxRadius);
	}

	void OnTriggerEnter(Collider aCol) {
		if(aCol.gameObject.layer != LayerConstants.ENEMY) {
			return;
		}
		Vector3 deltaVec = aCol.transform.position - transform.position;
		// Compares the facing and the enemy direction on the ground plane; with the default
		// 45-degree tolerance, only enemies inside a 90-degree cone ahead are affected.
		if(Vector2.Angle(new Vector2(transform.forward.x, transform.forward.z), new Vector2(deltaVec.x, deltaVec.z)) > m_FxAngleTolerance) {
			return;
		}
		EnemyController ec = aCol.GetComponent<EnemyController>();
		ParalyzedEffect paralyzedEffect = ec.AddStatusEffect<ParalyzedEffect>();
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("Paralize_Sound", 1.0f);

		if(paralyzedEffect != null) {
			StatusEffectData statusEffectData = new StatusEffectData();
			statusEffectData.m_Duration = this.m_Duration;
			statusEffectData.m_StatusClass = typeof(ParalyzedEffect);
			statusEffectData.m_Color = Color.white;

			paralyzedEffect.Init(statusEffectData); 
		}
	}
}
