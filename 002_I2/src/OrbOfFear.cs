using FrimaEngine;
using System.Collections;
using UnityEngine;

/// <summary>
/// OrbOfFear Data.
/// </summary>
[System.Serializable]
public class OrbOfFearData
{
    /// <summary>
    /// Fear effect data.
    /// </summary>
    public FearEffectData m_FearEffectData;

    /// <summary>
    /// Orb Of Fear Max Height.
    /// </summary>
    public float m_OrbOfFearMaxHeight = 10;

    /// <summary>
    /// Orb Of Fear Explosion Force multiplier.
    /// </summary>
    public float m_OrbOfFearExplosionForceMultiplier = 50;

    /// <summary>
    /// Orb Of Fear max distance from the target.
    /// </summary>
    public float m_OrbOfFearMaxDistance = 5;
}

/// <summary>
/// Class that handles the orb of fear projectile behaviour.
/// </summary>
public class OrbOfFear : Projectile
{
    /// <summary>
    /// Exploding orb sfx.
    /// </summary>
    private const string ORB_OF_FEAR_EXPLOSION_SFX = "Whiparella_OrbOfFear_Explosion_SFX";

    /// <summary>
    /// Trajectory prediction script.
    /// </summary>
    public TrajectoryPrediction m_TrajectoryPrediction;

    /// <summary>
    /// Particle system reference of the Orb of Fear projectile.
    /// </summary>
    public ParticleSystem m_ProjectileOrb;

    /// <summary>
    /// Active Orb of Fear RData.
    /// </summary>
    public RData m_ActiveOrb;

    /// <summary>
    /// Explosion RData.
    /// </summary>
    public RData m_Explosion;

    /// <summary>
    /// Fear over head RData.
    /// </summary>
    public RData m_FearOverHead;

    /// <summary>
    /// Active orb of fear prefab instantiated by the FXManager.
    /// </summary>
    private GameObject m_ActiveOrbGO;

    /// <summary>
    ///  Explosion prefab instantiated by the FXManager.
    /// </summary>
    private GameObject m_ExplosionGO;

    /// <summary>
    /// Fear over head prefab instantiated by the FXManager.
    /// </summary>
    private GameObject m_FearOverHeadGO;

    /// <summary>
    /// Target.
    /// </summary>
    private HitableObject m_Target;

    /// <summary>
    /// Target Position.
    /// </summary>
    private Vector3 m_TargetPosition;

    /// <summary>
    /// Hit data.
    /// </summary>
    private HitData m_HitData;

    /// <summary>
    /// OrbOfFear Data.
    /// </summary>
    private OrbOfFearData m_Data;

    /// <summary>
    /// Initialize the Projectile.
    /// </summary>
    /// <param name="aTarget">Target.</param>
    /// <param name="aData">Data.</param>
    /// <param name="aHitData">HitData.</param>
    public void Init(HitableObject aTarget, OrbOfFearData aData, HitData aHitData)
    {
        m_Target = aTarget;
        // The target's position is read once. The landing point is picked around it and is not
        // updated as the target moves.
        m_TargetPosition = m_Target.transform.position; 
        m_Data = aData;
        m_HitData = aHitData; 
        // Must come before Shoot, which aims at the position picked here.
        CalculateRandomPositions();
        Shoot();
    }

    /// <summary>
    /// Method for calculating random position arround the target.
    /// </summary>
    private void CalculateRandomPositions()
    {
        Vector3 aRandomRayDirection, aHitPosistion;
        Ray aRay;
        RaycastHit aHitInfo;
        bool aCheckPosition = true;
        int i = 0;
        while (aCheckPosition)
        {
            // Gives up after six attempts (i from 0 to 5) and returns the orb to its pool.
            if (i > 5)
            {
                Kill();
                return;
            }
            // Integer Random.Range excludes 100, so each component is -100 to 99. The vertical
            // component is random too, so the horizontal offset is at most the max distance, and
            // shorter when the direction points steeply up or down. An all-zero draw normalizes to
            // zero and puts the point on the target itself.
            aRandomRayDirection = new Vector3(Random.Range(-100,100), Random.Range(-100, 100), Random.Range(-100, 100));
            aRandomRayDirection.Normalize();
            aHitPosistion = (aRandomRayDirection * m_Data.m_OrbOfFearMaxDistance) + m_TargetPosition;
            // This is world height 2, not height relative to the target. Ground above this height
            // is not found by the downward ray.
            aHitPosistion.y = 2;
            aRay = new Ray(aHitPosistion, Vector3.down);
            if (Physics.Raycast(aRay, out aHitInfo, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
            {
                // Replaces the target position with the ground point under the random offset.
                m_TargetPosition = aHitInfo.point;
                aCheckPosition = false;
            }
            i++;
        }
    }

    /// <summary>
    /// Function for shooting the projectile to the calculated position.
    /// </summary>
    public void Shoot()
    {
        // Cleared first so the VelocityChange below yields exactly the computed velocity, not that
        // plus speed left over from an earlier use of the pooled object.
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().useGravity = true;
        m_TrajectoryPrediction.enabled = true;
        GetComponent<Rigidbody>().AddForce(m_TrajectoryPrediction.BallisticVel(m_TargetPosition, transform.position, m_Data.m_OrbOfFearMaxHeight), ForceMode.VelocityChange);
        GetComponent<Rigidbody>().AddTorque(new Vector3(
            Random.Range(0f, 100f),
            Random.Range(0f, 100f), 
            Random.Range(0f, 100f))); 
        gameObject.layer = LayerConstants.PROJECTILE;
    }

    /// <summary>
    /// Delay for the projectiles activation.
    /// </summary>
    IEnumerator ActivationDelay()
    {
        // Timeline after landing: 0.5 s here, 5 s in ExplosionDelay, then 0.6 s in DelayOrbDeath.
        // The orb is pooled about 6.1 s after it touches the ground.
        yield return new WaitForSeconds(0.5f);
        ActivateOrbOfFear();
    }

    /// <summary>
    /// Method that activates the projectiles behaviour.
    /// </summary>
    private void ActivateOrbOfFear()
    {
        m_ActiveOrbGO = MonoSingleton<FXManager>.Instance.PlayFX(m_ActiveOrb, transform.position, Quaternion.identity.eulerAngles, 0, POOLS.COMBAT_SPECIFIC,-1f,false).gameObject;
        // Parented so the active FX follows the orb, including after the orb sticks to the target.
        m_ActiveOrbGO.transform.SetParent(transform);
        StartCoroutine(StickToKnight());
        StartCoroutine(ExplosionDelay());   
    }

    /// <summary>
    /// Method that sticks the projectile to the player character.
    /// </summary>
    IEnumerator StickToKnight()
    {
        // Never ends by itself. Kill ends it through StopAllCoroutines.
        while (true)
        {
            if (m_CollisionSampler.IsCollidingWith(m_Target.gameObject))
            {
                // While touching the target, the orb snaps one unit above the target's pivot every
                // frame and rides along as its child.
                transform.position = m_Target.transform.position + Vector3.up;
                transform.SetParent(m_Target.transform);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Delay for the explosion.
    /// </summary>
    IEnumerator ExplosionDelay()
    {
        yield return new WaitForSeconds(5.0f);
        Explode();
    }

    /// <summary>
    /// Method for handling the projectiles explosion.
    /// </summary>
    private void Explode()
    {
        StopCoroutine(StickToKnight());
        m_ProjectileOrb.Stop(true);
        MonoSingleton<AudioManager>.Instance.PlaySound(ORB_OF_FEAR_EXPLOSION_SFX, transform, 1f,0f,0f);
        m_ExplosionGO = MonoSingleton<FXManager>.Instance.PlayFX(m_Explosion, transform.position, Quaternion.identity.eulerAngles, 0, POOLS.COMBAT_SPECIFIC,-1f,false).gameObject;
        // Parented to the orb so Kill can return it to the pool along with the orb.
        m_ExplosionGO.transform.SetParent(transform);
        // Damage, push and fear apply only if the orb still touches the target at the moment it
        // explodes.
        if (m_CollisionSampler.IsCollidingWith(m_Target.gameObject))
        {
            m_Target.ReceiveHit(m_HitData);
            PushBack(m_Data.m_OrbOfFearExplosionForceMultiplier, m_Target.GetComponent<Rigidbody>(), Vector3.forward,true);
            Fear();
        }
        StartCoroutine(DelayOrbDeath());
    }

    /// <summary>
    /// Adds Fear to the knight.
    /// </summary>
    private void Fear()
    {
        m_FearOverHeadGO = MonoSingleton<FXManager>.Instance.PlayFX(m_FearOverHead, transform.position, Quaternion.identity.eulerAngles, m_Data.m_FearEffectData.m_Duration, POOLS.COMBAT_SPECIFIC,-1f,false).gameObject;
        // Parented to the target rather than the orb, so the fear marker stays after the orb is
        // pooled.
        m_FearOverHeadGO.transform.SetParent(m_Target.transform);
        m_Target.gameObject.GetComponent<KnightController>().AddStatusEffect<FearEffect>(false).Init(m_Data.m_FearEffectData);
    }

    /// <summary>
    /// Delay for the player projectiles death.
    /// </summary>
    IEnumerator DelayOrbDeath()
    {
        yield return new WaitForSeconds(.6f);
        Kill();
    }

    /// <summary>
    /// Handles proper disposal of the projectile.
    /// </summary>
    public override void Kill()
    {
        // Stops the pending delays first, so none can call Explode or Kill on the object once it
        // is back in the pool.
        StopAllCoroutines();
        if (m_ActiveOrbGO != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_ActiveOrbGO,POOLS.COMBAT_SPECIFIC);
            // Cleared so a second Kill does not return the same FX twice.
            m_ActiveOrbGO = null;

        }
        if (m_ExplosionGO != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_ExplosionGO, POOLS.COMBAT_SPECIFIC);
            m_ExplosionGO = null;
        }

        if (gameObject.activeSelf)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(gameObject, POOLS.COMBAT_SPECIFIC);
        }
        
    }

    /// <summary>
    /// Handles projectile collision behavior.
    /// </summary>
    /// <param name="aOther">Collided object.</param>
    protected override void OnHit(Collider aOther)
    {
        if(aOther.gameObject.layer == LayerConstants.GROUND)
        {
            // Stops the orb where it lands. With gravity and trajectory prediction off, it stays
            // still until activation.
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().useGravity = false;
            m_TrajectoryPrediction.enabled = false;
            StartCoroutine(ActivationDelay());
        }
    }

    /// <summary>
    /// Method not used.
    /// </summary>
    public override void Bounce(Vector3 aDirection)
    {
    }
}
