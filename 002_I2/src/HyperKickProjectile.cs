/*
 * Projectile spawned by Hyper Kick. Init aims it horizontally at the enemy that was hit, and
 * Update moves it at m_ProjectileSpeed units per second in world space. The first trigger contact
 * knocks that enemy up, plays a landing effect and deals a strong red hit.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;

public class HyperKickProjectile : MonoBehaviour, IPoolableObject {

	private EnemyController m_EnemyController;

	private KnightController m_Caster;
	private HyperKickData m_PowerData;

	private Vector3 m_Direction;
	private Vector3 m_EnemyPosition;

	public void Init(KnightController a_Caster, HyperKickData a_Data, GameObject a_HitableObject) {
		m_EnemyController = a_HitableObject.GetComponent<EnemyController>();
		m_Caster = a_Caster;
		m_PowerData = a_Data;

		// y is zeroed after normalizing, so the projectile flies level.
		m_Direction = (m_EnemyController.transform.position - this.transform.position).normalized;
		m_Direction.y = 0;
	}

	void Update() {
		this.transform.Translate(m_Direction * m_PowerData.m_ProjectileSpeed * Time.deltaTime, Space.World);
	}

	void OnTriggerEnter(Collider a_Col) {
		// Whichever collider enters, the effects apply to the enemy captured in Init; disabling
		// the sphere collider limits each use to one contact. OnExitPool re-enables the collider
		// and the first child, which DeactivateProjectile hides after m_ProjectileTrailDelay
		// seconds.
		GetComponent<SphereCollider>().enabled = false;

		//Start trail deactivation, and disable collider to prevent further hits
		StartCoroutine(DeactivateProjectile());

		//Handle enemy repel
		m_EnemyController.KnockBack(Vector3.up, m_PowerData.m_KnockUpStrength);

		//Spawn FX on the enemy's position
		MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_LandingFX, m_EnemyController.transform.position, Vector3.zero, 2.0f, "Power", 2.0f, false);

		//Handle enemy damage
		HitData _hitData = new HitData(PowerUtil.GetDamage(m_PowerData.m_FlatBaseDamage, m_PowerData.m_AttackPowerModifier, EPowerColor.RED), m_Caster, EPowerColor.RED);
		_hitData.HitStrength = EHitStrength.STRONG;
		m_EnemyController.ReceiveHit(_hitData);
	}

	private IEnumerator DeactivateProjectile() {
		yield return new WaitForSeconds(m_PowerData.m_ProjectileTrailDelay);
		transform.GetChild(0).gameObject.SetActive(false);
	}

	public void OnEnterPool() {
		m_Direction = Vector3.zero;
	}

	public void OnExitPool() {
		GetComponent<SphereCollider>().enabled = true;
		transform.GetChild(0).gameObject.SetActive(true);
	}
}
