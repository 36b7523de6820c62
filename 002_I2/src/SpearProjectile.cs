/*
 * A pooled spear flies on a fixed arc toward a ground point and spins in flight. On its first hit
 * it either damages and sticks to a knight or returns to the pool. Shoot resets all per-throw
 * state so a spear taken from the pool can be reused, and OnEnterPool disables its collider until
 * the next Shoot. A coroutine returns the spear to the pool after m_TimeToDisappear seconds, which
 * also removes one left stuck in a knight.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class SpearProjectile : Projectile {
    private int mDamage;
    private CharacterController mThrower;
    private bool m_HasHitSomething;
    private float mDisapearTimeLeft;
    private RData m_ImpactFX;
    public float m_BalisticHeight = 1;
    public float m_TimeToDisappear = 5;
    public float m_SpearSpeed = 25;

    public void Shoot(Vector3 aTarget, int aDamage, CharacterController aThrower, RData aImpactFX) {
        mThrower = aThrower;
        mDamage = aDamage;
        m_HasHitSomething = false;
        transform.GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        mDisapearTimeLeft = m_TimeToDisappear;
        m_ImpactFX = aImpactFX;

        // Computed from the spear's current position, so it must be placed before Shoot.
        GetComponent<Rigidbody>().velocity = BallisticVelocity(aTarget, transform.position, m_BalisticHeight);
        GetComponent<Collider>().enabled = true;

        // Started by name; the timer runs from the throw, not from impact.
        StartCoroutine("WaitAndDisappear");
    }

    /// <summary>
    /// Horizontal speed is always m_SpearSpeed toward the target whatever the distance; only the
    /// vertical part uses the height, as v = sqrt(2·g·h), which peaks at h above launch. With
    /// gravity 9.81 and h = 1, v ≈ 4.43. A FakeGravity strength is added to gravity's y before
    /// taking the magnitude.
    /// </summary>
    private Vector3 BallisticVelocity(Vector3 aTarget, Vector3 aFrom, float aMaxHeight) {
        Vector3 direction = aTarget - aFrom;
        direction.y = 0;
        Vector3 gravity = UnityEngine.Physics.gravity;
        FakeGravity fakeGrav = GetComponent<FakeGravity>();
        if(fakeGrav != null) {
            gravity.y += fakeGrav.Strength;
        }
        Vector3 velocity = direction.normalized * m_SpearSpeed;
        float vertical = Mathf.Sqrt(2 * gravity.magnitude * aMaxHeight);
        velocity.y = vertical;
        return velocity;
    }

    void Start() {
    }

    void Update() {
        if(!m_HasHitSomething) {
            // Spins about its flight axis at 200 degrees per second until it hits.
            transform.RotateAround(transform.position, transform.forward, Time.deltaTime * 200f);
        }
    }

    public override void OnEnterPool() {
        GetComponent<Collider>().enabled = false;
        base.OnEnterPool();
    }

    public override void OnExitPool() {
        base.OnExitPool();
    }

    public override void Kill() {
        FXManager.Instance.AddToPool(gameObject, "CombatSpecific");
    }

    protected override void OnHit(Collider aOther) {
        // Only the first contact counts; disabling the collider and making the body kinematic stop
        // further hits and movement.
        if(m_HasHitSomething) {
            return;
        }
        m_HasHitSomething = true;
        GetComponent<Collider>().enabled = false;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        transform.GetComponent<Rigidbody>().isKinematic = true;

        if(aOther.gameObject.layer == LayerConstants.KNIGHT) {
            HitableObject hitable = aOther.GetComponent<HitableObject>();
            HitData data = new HitData(mDamage, mThrower, EPowerColor.NONE);
            if(hitable != null) {
                FXManager.Instance.PlayFX(m_ImpactFX, aOther.transform.position + Vector3.up, Quaternion.identity.eulerAngles, 5.0f);
                hitable.ReceiveHit(data);
            }
            CharacterController controller = aOther.GetComponent<CharacterController>();
            // Sticks into the knight's chest bone when one is available; otherwise goes straight
            // back to the pool.
            if(controller && controller.IsKnight() && controller.VisualReference && (controller.VisualReference as KnightVisualReference).ChestBone) {
                gameObject.transform.parent = (controller.VisualReference as KnightVisualReference).ChestBone;
            } else {
                Kill();
            }
        } else {
            Kill();
        }
    }

    public override void Bounce(Vector3 aDirection) {
        // Deflected at a fixed speed of 20 along the given direction.
        GetComponent<Rigidbody>().velocity = aDirection * 20f;
        GetComponent<TrajectoryPrediction>().enabled = false;
    }

    IEnumerator WaitAndDisappear() {
        while(mDisapearTimeLeft > 0) {
            mDisapearTimeLeft -= Time.deltaTime;
            yield return null;
        }
        // Unparented first so a spear stuck in a knight leaves that hierarchy before pooling.
        gameObject.transform.parent = null;
        FXManager.Instance.AddToPool(gameObject, "CombatSpecific");
    }
}
