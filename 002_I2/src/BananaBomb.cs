/*
 * The giant banana dropped by BananaBombPower. When its trigger meets a collider on layer 10 or
 * 16, it freezes and explodes, hitting every hitable object in m_ExplosionRadius on the enemy
 * layer with blue-colored damage credited to the owner. It then spawns five small bananas and
 * returns itself to the pool. Init must run before any trigger, since the explosion reads the
 * data, owner and banana object. OnPowerDone pools the explosion effect.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using FrimaTools;
using UnityEngine;

public class BananaBomb : UnityBehaviour, IPoolableObject
{
    private const string HEAL_SOUND_NAME = "BananaBomb_Heal";
    private const string EXPLOSION_SOUND_NAME = "BananaBomb_Explosion";

    public Collider m_Collider;
    public Rigidbody m_Rigidbody;

    private KnightController m_Owner;
    private BananaBombData m_BananaData;
    private GameObject m_GiantBananaObj;
    private GameObject m_GiantExplosion;
    private List<GameObject> m_SmallBananas = new List<GameObject>();

    public void Init(BananaBombData aBananaData, KnightController aOwner, float aLifeTime, GameObject aGiantBanana)
    {
        m_BananaData = aBananaData;
        m_Owner = aOwner;
        m_GiantBananaObj = aGiantBanana;
    }

    void Explode()
    {
        StartCoroutine(PlayBananaExplosionSound());
        // The explosion effect sits under the banana at y = 0, whatever height the banana hit at.
        m_GiantExplosion = MonoSingleton<FXManager>.Instance.PlayFX(m_BananaData.m_GiantExplosion, new Vector3(m_GiantBananaObj.transform.position.x, 0f, m_GiantBananaObj.transform.position.z), Vector3.forward, 0, "Power").gameObject;
        Collider[] cols = Physics.OverlapSphere(transform.position, m_BananaData.m_ExplosionRadius, (int)LayerMaskConstants.ENEMY);
        for (int i = 0; i < cols.Length; ++i)
        {
            HitableObject hitable = cols[i].GetComponent<HitableObject>();
            // Every hit in this explosion carries the same damage value.
            HitData l_HitData = new HitData(PowerUtil.GetDamage(m_BananaData.m_BananaBombFlatBaseDamage, m_BananaData.m_BananaBombAttackPowerPercent, EPowerColor.BLUE), m_Owner, EPowerColor.BLUE);

            if (hitable != null)
            {
                hitable.ReceiveHit(l_HitData);
            }
        }
    }

    private IEnumerator PlayBananaExplosionSound()
    {
        // The explosion sound follows the owner, and a second sound plays 1 s later.
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(EXPLOSION_SOUND_NAME, m_Owner.transform);
        yield return new WaitForSeconds(1f);
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("PuddingBanana");
    }

    void SpawnSmallBananas()
    {
        // Yaw is i × 60°, so the bananas leave at 0, 60, 120, 180 and 240°. Each is spawned 5
        // units above the explosion, and SmallBanana turns the local velocity (5, 5, 0) into world
        // space along that yaw.
        for (int i = 0; i < 5; i++)
        {
            GameObject l_Banana = MonoSingleton<FXManager>.Instance.PlayFX(m_BananaData.m_BananaObj, m_GiantExplosion.transform.position + Vector3.up * 5f, Vector3.up, 2, "Power").gameObject;
            Vector3 l_Velocity = new Vector3(5f, 5f, 0);
            Vector3 l_EulerAngle = new Vector3(0, i * 60, 0f);
            l_Banana.GetComponent<SmallBanana>().Init(l_Banana, m_BananaData, l_EulerAngle, l_Velocity, m_GiantExplosion.transform, m_Owner);

            m_SmallBananas.Add(l_Banana);
        }
    }

    void OnTriggerEnter(Collider aCol)
    {
        // (1 << layer) & mask is nonzero only when the layer is 10 (mask 1024) or 16 (mask 65536).
        if (((1 << aCol.gameObject.layer) & 1024) != 0 || ((1 << aCol.gameObject.layer) & 65536) != 0)
        {
            SetRigidBody(true);
            // Explode must come before SpawnSmallBananas, because the spawn reads
            // m_GiantExplosion, which Explode sets. Disabling the collider then keeps the bomb to
            // a single explosion.
            Explode();
            SpawnSmallBananas();
            m_Collider.enabled = false;
            MonoSingleton<FXManager>.Instance.AddToPool(m_GiantBananaObj, "Power");
        }
    }

    public void OnPowerDone()
    {
        if (m_GiantExplosion != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_GiantExplosion, "Power");
            m_GiantExplosion = null;
        }
    }

    private void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }

    /// <summary>
    /// Both pool hooks re-enable the collider and switch the rigidbody back to dynamic with
    /// gravity, undoing the freeze of the explosion.
    /// </summary>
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
