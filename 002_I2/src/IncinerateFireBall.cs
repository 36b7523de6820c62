/*
 * A pooled fireball that, on touching ground or an enemy, damages every enemy collider within
 * m_FireballImpactRadius, plays an impact FX and returns itself to the FX pool. Init must give it
 * the power data before its first trigger.
 */
using FrimaEngine;
using UnityEngine;

public class IncinerateFireBall : MonoBehaviour, IPoolableObject
{
	private IncinerateData m_PowerData;

    public void Init(IncinerateData aPowerData)
    {
        m_PowerData = aPowerData;
    }

    public virtual void OnEnterPool()
    {
        // Resets rotation and rigidbody motion so a reused ball does not keep its old spin or
        // speed.
        transform.rotation = Quaternion.identity;

        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    public virtual void OnExitPool()
    {

    }

    void OnTriggerEnter(Collider aCol)
    {
        // Shifts 1 by the layer index and tests the result against each mask; for example, layer 9
        // gives 512, which passes if bit 9 is set in GROUND or ENEMY.
        if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.GROUND) != 0 || (1 << aCol.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
        {
            Collider[] lCol = Physics.OverlapSphere(transform.position, m_PowerData.m_FireballImpactRadius, (int)LayerMaskConstants.ENEMY);

            MonoSingleton<GameAudioManager>.Instance.Play2DSound("Hit_SFX");

            for (int i = 0; i < lCol.Length; i++)
            {
                HitableObject lHitObj = lCol[i].GetComponent<HitableObject>();
                // The hit has no hitter and is built once per collider; colliders without a
                // HitableObject are skipped.
                HitData lHit = new HitData(PowerUtil.GetDamage(m_PowerData.m_FlatBaseDamage, m_PowerData.m_AttackPowerPercent, EPowerColor.RED), null, EPowerColor.RED);
                if (lHitObj != null)
                    lHitObj.ReceiveHit(lHit);
            }

            PlayingFX lImpactFx = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_impactFX, transform.position, Vector3.zero, 2, "Power");

            MonoSingleton<FXManager>.Instance.AddToPool(this.gameObject, "Power");
        }
    }
}
