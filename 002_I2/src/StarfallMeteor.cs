/*
 * Drives one pooled starfall meteor. Init gives it the power data and an enemy, and FixedUpdate
 * then keeps it over that enemy. The first trigger contact on either of two layers deals
 * white-colour damage, plays the explosion FX and hit sound, and returns the meteor to the "Power"
 * pool. Init must run before the first physics step, because FixedUpdate reads the target.
 */
using UnityEngine;

public class StarfallMeteor : MonoBehaviour, FrimaEngine.IPoolableObject
{
	private const string HIT_SOUND = "Starfall_Hit";
	private const float FX_DURATION = 2f;
	private const float LERP_DURATION = 0.5f;

	private Rigidbody m_Body;
	private StarfallData m_Data;
	private GameObject m_Target;

	public void Init (StarfallData aData, GameObject aTarget)
	{
		m_Data = aData;
		m_Body = GetComponent<Rigidbody> ();
		m_Target = aTarget;
	}

	void FixedUpdate()
	{
		Vector3 targetPos = new Vector3(m_Target.transform.position.x, transform.position.y, m_Target.transform.position.z);
		// The Lerp factor is a fixed 0.5 per physics step, so each step closes half of the
		// remaining horizontal gap (8 units becomes 4, then 2). Height is left unchanged.
		transform.position = Vector3.Lerp(transform.position, targetPos, LERP_DURATION);
	}

	void OnTriggerEnter(Collider aCol)
	{
		if((1 << aCol.gameObject.layer & 1024) != 0 || (1 << aCol.gameObject.layer & 65536) != 0)
		{
			// A collider on a matching layer that has no HitableObject still triggers the
			// explosion and pooling, only without damage.
			HitableObject hitable = aCol.GetComponent<HitableObject>();

			int damage				= PowerUtil.GetDamage(m_Data.m_FlatBaseDamage, m_Data.m_AttackPowerPercent, EPowerColor.WHITE);
			HitData hitData 		= new HitData(damage, null, EPowerColor.WHITE);

			if(hitable != null)
				hitable.ReceiveHit(hitData);
			
			FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, transform.position, Vector3.zero, 0, "Power");
			FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "Power");
			
			FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(HIT_SOUND);
		}
	}

	public void OnEnterPool ()
	{
		transform.rotation = Quaternion.identity;
		m_Body.velocity = Vector3.zero;
	}

	public void OnExitPool ()
	{
	}
}
