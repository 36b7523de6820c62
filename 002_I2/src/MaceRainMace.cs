/*
 * Handles one falling mace from Mace Rain. When its trigger touches an environment prop part or an
 * enemy, it damages and stuns every enemy collider within m_HitZoneRadius. It then shakes the
 * combat camera, plays impact FX and sound, and returns itself to the FX pool. Init must run
 * before any contact because the hit reads m_PowerData. The pool hooks clear rotation and
 * rigidbody motion so a reused mace starts still.
 */
using UnityEngine;
using FrimaEngine;

public class MaceRainMace : MonoBehaviour, IPoolableObject
{
    private MaceRainData m_PowerData;

    private Vector3 m_TargePos;

    private Vector3 m_RandomPos;

    public void Init(MaceRainData aPowerData, CharacterController aCaster)
    {
        m_PowerData = aPowerData;
        // The orientation is reset to 180 degrees about X on every Init, since OnEnterPool resets
        // it to identity.
        this.transform.eulerAngles = new Vector3(180, 0, 0);
    }

    public virtual void OnEnterPool()
    {
        this.transform.rotation = Quaternion.identity;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    public virtual void OnExitPool()
    {
    }

    private void OnTriggerEnter(Collider aCol)
    {
        if (aCol.gameObject.layer.LayerBelongsToLayerMask(LayerPhysics.EnvironmentPropsPart | LayerPhysics.Enemy))
        {
            // Only colliders on the Enemy layer are gathered, whichever layer triggered the
            // impact.
            Collider[] enemyCols = Physics.OverlapSphere(this.transform.position, m_PowerData.m_HitZoneRadius, LayerPhysics.Enemy);

            for (int i = 0; i < enemyCols.Length; ++i)
            {
                HitableObject currentEnemy = enemyCols[i].GetComponent<HitableObject>();
                // The damage is always red and carries no caster object.
                HitData hitData = new HitData(PowerUtil.GetDamage(m_PowerData.m_FlatBaseDamage, m_PowerData.m_AttackPowerPercent, EPowerColor.RED), null, EPowerColor.RED);

                if (currentEnemy != null)
                {
                    currentEnemy.ReceiveHit(hitData);
                    enemyCols[i].GetComponent<EnemyController>().GoStun(m_PowerData.m_StunDuration);
                }
            }
            Camera.main.transform.parent.GetComponent<CombatCamera>().AddCameraShake(new CamShake(.25f, 60.0f, .75f));
            MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_impactFX, this.transform.position, Vector3.zero, 2);
            MonoSingleton<AudioManager>.Instance.PlaySound("MaceRainHit_SFX");
            // The mace is pooled on its first qualifying contact, so each mace strikes once.
            MonoSingleton<FXManager>.Instance.AddToPool(this.gameObject);
        }
    }
}
