using UnityEngine;
using FrimaEngine;

/// <summary>
/// Data class for VenomBall.
/// </summary>
[System.Serializable]
public class VenomBallData
{
    /// <summary>
    /// VenomBall splash effect.
    /// </summary>
    public RData m_VenomBallSplash;

    /// <summary>
    /// VenomBall puddle effect.
    /// </summary>
    public RData m_VenomBallPuddle;

    /// <summary>
    /// ChangeMoveSpeedEffect data.
    /// </summary>
    public ChangeMoveSpeedEffectData m_ChangeMoveSpeedEffectData;

    /// <summary>
    /// Duration for splash effect.
    /// </summary>
    public float m_VenomBallSplashDuration = 8;

    /// <summary>
    /// Duration for puddle effect.
    /// </summary>
    public float m_VenomBallPuddleDuration = 8;

    /// <summary>
    /// VenomBall spawn height.
    /// </summary>
    public float m_VenomBallHeight = 10f;

    /// <summary>
    /// VenomBall time till dissapearance.
    /// </summary>
    public float m_VenomBallDuration = 25;

    /// <summary>
    /// VenomBall pushback multiplier.
    /// </summary>
    public float m_PushBackMultiplier = 30;

    /// <summary>
    /// Duration of poison.
    /// </summary>
    public float m_PoisonDuration = 3;

    /// <summary>
    /// Hit frequency of poison.
    /// </summary>
    public float m_PoisonHitFrequency = .5f;

    /// <summary>
    /// Does the VenomBall use gravity.
    /// </summary>
    public bool m_UseGravity = true;

    /// <summary>
    /// If not using gravity -> VenomBall's speed of always falling.
    /// </summary>
    public float m_VenomBallSpeed = 10.0f;

    /// <summary>
    /// VenomBall hit audio linkage.
    /// </summary>
    public string m_HitSfxLinkage = "VenomBite_Hit_SFX";

    /// <summary>
    /// Falling audio linkage.
    /// </summary>
    public string m_FallingSfxLinkage = "VenomBite_SFX";
}

/// <summary>
/// Class that handles the behavior of the venomball.
/// </summary>
public class VenomBall : Projectile
{
    /// <summary>
    /// Poison name.
    /// </summary>
    private const string POISON_NAME = "VenomBitePoison";

    /// <summary>
    /// Rigidbody reference.
    /// </summary>
    public Rigidbody m_RigidBody;

    /// <summary>
    /// VenomBall data.
    /// </summary>
    private VenomBallData m_VenomBallData;

    /// <summary>
    /// VenomBall pool name.
    /// </summary>
    private string m_VenomBallPoolName;

    /// <summary>
    /// VenomBall damage.
    /// </summary>
    private HitData m_VenomBallExplosionDamage;

    /// <summary>
    /// VenomBall poison damage.
    /// </summary>
    private HitData m_VenomBallPoisonDamage;

    /// <summary>
    /// Layer of Target.
    /// </summary>
    private int m_TargetLayer;

    /// <summary>
    /// Check if ground has already been hit by the ball.
    /// </summary>
    private bool m_IsGroundHit;

    /// <summary>
    /// Parent of venombite.
    /// </summary>
    private VenomBite m_ParentVenomBite;

    /// <summary>
    /// Caster game object.
    /// </summary>
    private GameObject m_Caster;

    /// <summary>
    /// Initialization of the projectile.
    /// </summary>
    /// <param name="aVenomBiteData">VenomBite data.</param>
    /// <param name="aVenomBallExplosionDamage">VenomBall Explosion Damage.</param>
    /// <param name="aVenomBallPoisonDamage">VenomBall poison damage.</param>
    /// <param name="aCaster">Caster.</param>
    /// <param name="aPool">VenomBall pool name.</param>
    /// <param name="aVenomBite">Parent of venombite.</param>
    public void Init(VenomBallData aVenomBiteData, HitData aVenomBallExplosionDamage, HitData aVenomBallPoisonDamage, GameObject aCaster, string aPool = POOLS.COMBAT_SPECIFIC, VenomBite aVenomBite = null)
    {
        m_VenomBallData = aVenomBiteData;
        m_VenomBallPoolName = aPool;
        m_VenomBallExplosionDamage = aVenomBallExplosionDamage;
        m_VenomBallPoisonDamage = aVenomBallPoisonDamage;
        m_Caster = aCaster;
        m_ParentVenomBite = aVenomBite;
        // Set on every Init because the pooled object may have been used before with other data.
        m_RigidBody.useGravity = m_VenomBallData.m_UseGravity;
        m_RigidBody.AddTorque(new Vector3(0, Random.Range(0f, 100f), 0));
        // Reset for reuse, so a pooled ball can hit targets again.
        m_IsGroundHit = false;
        MonoSingleton<AudioManager>.Instance.PlaySound(m_VenomBallData.m_FallingSfxLinkage,1f,0,0);
    }

    /// <summary>
    /// Update behaviour.
    /// </summary>
    void Update()
    {
        // Without gravity the ball falls at a constant speed. At 10 units per second from the
        // default 10-unit height, it reaches the ground point in about 1 second.
        if (!m_VenomBallData.m_UseGravity)
        {
            transform.position += Vector3.down * m_VenomBallData.m_VenomBallSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Handles projectile collision with a non ignorable object.
    /// </summary>
    /// <param name="aOther"></param>
    protected override void OnHit(Collider aOther)
    {
        //Applies damage to enemy and gives slow.
        m_TargetLayer = m_VenomBallExplosionDamage.Hitter.gameObject.layer == LayerConstants.KNIGHT ? LayerConstants.ENEMY : LayerConstants.KNIGHT; ;


        // The target layer above is the enemy layer when the hitter is on the knight layer, and
        // the knight otherwise. Poison goes to every non-ground collider touched, whatever its
        // layer.
        if (aOther.gameObject.layer != LayerConstants.GROUND)
        {
            ApplyPoison(aOther.gameObject);
        }

        // Skipped once the ground has been hit, so a ball already splashing on the ground deals no
        // direct hit.
        if (aOther.gameObject.layer == m_TargetLayer && !m_IsGroundHit)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(m_VenomBallData.m_HitSfxLinkage, 1f, 0, 0);
            PushBack(m_VenomBallData.m_PushBackMultiplier, aOther.GetComponent<Rigidbody>(), transform.forward, false);

            aOther.gameObject.GetComponent<CharacterController>().ReceiveHit(m_VenomBallExplosionDamage);

            // Only the knight gets the slow.
            if (m_TargetLayer == LayerConstants.KNIGHT)
            {
                ApplySlow(aOther.gameObject);
            }

            // The splash pool depends on the side: combat-specific when aiming at the knight,
            // power otherwise.
            if (m_TargetLayer == LayerConstants.KNIGHT)
            {
                MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallSplash, aOther.ClosestPointOnBounds(transform.position), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallSplashDuration, POOLS.COMBAT_SPECIFIC,-1f,false);
            }
            else
            {
                MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallSplash, aOther.ClosestPointOnBounds(transform.position), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallSplashDuration, POOLS.POWER,-1f,false);
            }
            
            Kill();
        }

        if (aOther.gameObject.layer == LayerConstants.GROUND)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(m_VenomBallData.m_HitSfxLinkage, 1f, 0, 0);
            // Set before Kill so later contacts in the same physics step cannot count as a target
            // hit.
            m_IsGroundHit = true;
            if (m_TargetLayer == LayerConstants.KNIGHT)
            {
                MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallSplash, aOther.ClosestPointOnBounds(transform.position), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallSplashDuration, POOLS.COMBAT_SPECIFIC,-1f,false);
                // Raised 0.005 units above the contact point so the puddle sits on top of the
                // ground surface.
                MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallPuddle, aOther.ClosestPointOnBounds(transform.position)+new Vector3(0,0.005f,0), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallPuddleDuration, POOLS.COMBAT_SPECIFIC,-1f,false);
            }
            else
            {
                // On this side the splash and puddle are optional and skipped when their asset is
                // not set. The knight-targeted side plays them without a check.
                if (m_VenomBallData.m_VenomBallSplash.target != null)
                {
                    MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallSplash, aOther.ClosestPointOnBounds(transform.position), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallSplashDuration, POOLS.POWER,-1f,false);
                }
                if (m_VenomBallData.m_VenomBallPuddle.target != null)
                {
                    MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallPuddle, aOther.ClosestPointOnBounds(transform.position) + new Vector3(0, 0.005f, 0), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallPuddleDuration, POOLS.POWER,-1f,false);
                }
            }
            Kill();
        }
    }

    /// <summary>
    /// Applies slow to the player character.
    /// </summary>
    /// <param name="aTarget">Game object that has the character controller with slow already implemented.</param>
    private void ApplySlow(GameObject aTarget)
    {
        // Any existing move-speed effect, from any source, blocks a new slow, so slows never stack
        // or refresh.
        if (aTarget.GetComponents<ChangeMoveSpeedEffect>().Length < 1)
        {
            aTarget.GetComponent<KnightController>().AddStatusEffect<ChangeMoveSpeedEffect>(false).Init(m_VenomBallData.m_ChangeMoveSpeedEffectData);
        }
    }

    /// <summary>
    /// Applies poison to targeted game object.
    /// </summary>
    /// <param name="aTarget">Target to be hit.</param>
    private void ApplyPoison(GameObject aTarget)
    {
        //Poison data.
        PoisonStatusData poisonData = new PoisonStatusData();
        // Fresh data for every hit, so poison effects never share one data object.
        poisonData.HitFrequency = m_VenomBallData.m_PoisonHitFrequency;
        poisonData.DamagePerHit = m_VenomBallPoisonDamage.Damage;
        poisonData.m_Duration = m_VenomBallData.m_PoisonDuration;
        poisonData.m_StatusClass = typeof(PoisonEffect);
        poisonData.m_Caster = m_Caster;

        //Stat reset.
        PoisonEffect[] aPoisonStats = aTarget.GetComponents<PoisonEffect>();

        // Both branches add the poison unless one from this same caster is already on the target,
        // so repeat hits never stack poison from the same caster.
        if (aPoisonStats.Length < 1 && CombatEnemyUtil.GetTargetableEnemyList().Count > 0)
        {
            aTarget.GetComponent<CharacterController>().AddStatusEffect<PoisonEffect>(false).Init(poisonData);
        }
        else
        {
            for (int i = 0; i < aPoisonStats.Length; i++)
            {
                // The existing poison from this caster is kept as is, not refreshed.
                if (aPoisonStats[i].Caster == m_Caster)
                {
                    return;
                }

            }
            aTarget.GetComponent<CharacterController>().AddStatusEffect<PoisonEffect>(false).Init(poisonData);
        }
    }

    /// <summary>
    /// Handles proper disposal of the projectile.
    /// </summary>
    public override void Kill()
    {
        if (gameObject.activeSelf)
        {
            // Removed from the owning VenomBite's list before pooling. VenomBite.Kill relies on
            // this to shrink its list.
            if (m_ParentVenomBite != null)
            {
                 m_ParentVenomBite.RemoveVenomBallFromList(this);
            }
            
            // Returned to the pool given at Init, which defaults to combat-specific.
            MonoSingleton<FXManager>.Instance.AddToPool(gameObject, m_VenomBallPoolName);
        }
    }

    /// <summary>
    /// Method not used.
    /// </summary>
    public override void Bounce(Vector3 aDirection)
    {
      
    }
}
