/*
 * One of the five bananas flung from the giant explosion. Init parents it to the explosion, sets
 * its yaw and launches it. When its trigger meets layer 10 or 16, it freezes, drops to y = 0 and
 * explodes, hitting enemies in m_ExplosionRadius with the same damage as the giant banana. It then
 * spawns a heal particle carrying a fifth of the healing share and returns itself to the pool.
 */
using System.Collections.Generic;
using FrimaEngine;
using FrimaTools;
using UnityEngine;

public class SmallBanana : UnityBehaviour, IPoolableObject
{
	private const string HEAL_SOUND_NAME = "BananaBomb_Heal";

    public Collider m_Collider;
    public Rigidbody m_Rigidbody;
    private BananaBombData m_PowerData;

    private Vector3 m_EulerAngle;
    private Vector3 m_Velocity;
    private Vector3 m_Parent;
    private KnightController m_Caster;
    private GameObject m_SmallBanana;
    private List<GameObject> m_HealParticle = new List<GameObject>();


    public void Init(GameObject smallBanana, BananaBombData aPowerData, Vector3 aEulerAngle, Vector3 aVelocity, Transform aParent, KnightController mCaster)
    {
        m_PowerData = aPowerData;
        transform.SetParent(aParent);
        transform.eulerAngles = aEulerAngle;
        m_Caster = mCaster;
        m_SmallBanana = smallBanana;
        // The velocity is converted after the yaw is set. So (5, 5, 0) at yaw 60° gives 5 up and 5
        // along the rotated x axis, a speed of about 7.07.
        GetComponent<Rigidbody>().velocity = smallBanana.transform.TransformDirection(aVelocity);
    }

    void OnTriggerEnter( Collider aCol)
    {
        if (((1 << aCol.gameObject.layer) & 1024) != 0 || ((1 << aCol.gameObject.layer) & 65536) != 0)
        {
            // The collider is disabled first, so one banana explodes only once.
            m_Collider.enabled = false;
            SetRigidBody(true);
            Explode();
        }
    }

    private void Explode()
    {
        // The banana is moved to ground level before the effect and the overlap test, so both are
        // centered on the floor.
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_SmallExplosion, transform.position, Vector3.zero, 5f, "Power");

        Collider[] l_DetectedBananas = Physics.OverlapSphere(transform.position, m_PowerData.m_ExplosionRadius, (int)LayerMaskConstants.ENEMY);
        for (int i = 0; i < l_DetectedBananas.Length; i++)
        {
            HitableObject l_Hit = l_DetectedBananas[i].GetComponent<HitableObject>();
            HitData l_HitData = new HitData(PowerUtil.GetDamage(m_PowerData.m_BananaBombFlatBaseDamage, m_PowerData.m_BananaBombAttackPowerPercent, EPowerColor.BLUE), m_Caster, EPowerColor.BLUE);

            if (l_Hit != null)
            {
                l_Hit.ReceiveHit(l_HitData);
            }
        }

        // With the default 0.15, each banana heals 0.03, and all five together heal the full 0.15.
        HealEffectData l_HealData = new HealEffectData(m_PowerData.m_BananaBombHealingPerc / 5);
        GameObject l_Heal = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOLD_PIXEL, transform.position, Vector3.forward,0f, "Power").gameObject;
        // The heal particle is given this banana's object, the caster, the heal data and the heal
        // sound name.
        l_Heal.GetComponent<BladeOfBraveryHealParticle>().Init(gameObject, m_Caster, l_HealData, HEAL_SOUND_NAME);
        m_HealParticle.Add(l_Heal);
        // This pools the object passed to Init, which BananaBomb passes as the banana itself.
        MonoSingleton<FXManager>.Instance.AddToPool(m_SmallBanana, "Power");
    }

    private void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }

    public void OnExitPool()
    {
        m_Collider.enabled = true;
        SetRigidBody(false);
    }

    public void OnEnterPool()
    {
        m_Collider.enabled = true;
        SetRigidBody(false);
    }
}
