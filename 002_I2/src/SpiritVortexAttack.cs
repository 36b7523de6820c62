/*
 * Moves a damaging object toward m_Target each frame. While a knight is in contact, it hits that
 * knight every m_DamageInterval seconds, and it deactivates itself when its lifetime runs out.
 * OnEnable detaches it from any parent, resets the lifetime to 5 seconds and subscribes to the
 * collision sampler's start and end events.
 */
using UnityEngine;

public class SpiritVortexAttack : MonoBehaviour
{
    public Transform m_Target;
    public float m_CurrentInterval;
    public int m_Damage;
    private KnightController m_CurrentCollidingKnight;
    public CollisionSampler m_CollisionSampler;
    public float m_Lifetime = 5.0f;
    public float m_Speed = 3.0f;
    public float m_DamageInterval = 0.2f;

    public void OnEnable()
    {
        transform.SetParent(null);
        m_Lifetime = 5.0f;
        m_CollisionSampler.OnCollisionStart += OnHitKnight;
        m_CollisionSampler.OnCollisionEnd += OnReleaseKnight;
    }
    

    private void Update()
    {
        if (m_Target != null)
        {
            Vector3 tDirectionToMove = (m_Target.position - transform.position).normalized;
            transform.position += tDirectionToMove * m_Speed * Time.deltaTime;
        }

        if (m_CurrentCollidingKnight != null)
        {
            m_CurrentInterval -= Time.deltaTime;
            // The interval is reset to 0 on release, so a fresh contact deals damage on the next
            // frame and then every 0.2 s by default.
            if (m_CurrentInterval <= 0)
            {
                m_CurrentInterval = m_DamageInterval;
                m_CurrentCollidingKnight.ReceiveHit(new HitData(m_Damage, null, EPowerColor.WHITE));
            }
        }

        m_Lifetime -= Time.deltaTime;
        if (m_Lifetime <= 0.0f)
        {
            gameObject.SetActive(false);
        }
    }

    

    private void OnHitKnight( GameObject aEnemy )
    {
        // Only one knight is tracked. A new contact replaces the previous one, and any contact
        // ending clears it.
        m_CurrentCollidingKnight = aEnemy.GetComponent<KnightController>();
    }

    private void OnReleaseKnight(GameObject aEnemy)
    {
        m_CurrentCollidingKnight = null;
        m_CurrentInterval = 0;

        Debug.Log("Vortex Colliding end");
    }
}
