using FrimaEngine;
using UnityEngine;

/// <summary>
/// Fear Storm orb data.
/// </summary>
[System.Serializable]
public class FearStormOrbData
{
    /// <summary>
    /// Hit fx.
    /// </summary>
    public RData m_HitFX;

    /// <summary>
    /// Speed of the orb.
    /// </summary>
    public float m_OrbSpeed;

    /// <summary>
    /// Pushback force.
    /// </summary>
    public float m_OrbPushbackForceMultiplier = 50;

    /// <summary>
    /// Rotational speed per second.
    /// </summary>
    public float m_AnglePerSecond = 35.0f;

    /// <summary>
    /// Hit fx duration.
    /// </summary>
    public float m_HitFXDuration = 5f;
}

/// <summary>
/// Fear Storm orb class for handling it's behavior.
/// </summary>
public class FearStormOrb : DirectProjectile
{
    /// <summary>
    /// Orb hit sfx.
    /// </summary>
    private const string FEAR_STORM_WAVE_HIT_SFX = "Whiparella_FearStorm_Wave_Orb_Hit_SFX";

    /// <summary>
    /// Fear storm orb data.
    /// </summary>
    private FearStormOrbData m_FearStormOrbData;

    /// <summary>
    /// Orb damage.
    /// </summary>
    private HitData m_FearStormOrbDamage;

    /// <summary>
    /// Angle per second.
    /// </summary>
    private float m_AnglePerSecond;

    /// <summary>
    /// Whether the orb spirals.
    /// </summary>
    private bool m_IsSpiral;

    /// <summary>
    /// Initialization of the fear storm orb.
    /// </summary>
    /// <param name="aTarget">Target to hit.</param>
    /// <param name="aFearStormOrbData">Fear storm orb data.</param>
    /// <param name="aFearStormOrbDamage">Orb damage.</param>
    public void Init(HitableObject aTarget, FearStormOrbData aFearStormOrbData, HitData aFearStormOrbDamage, bool aIsSpiral = false, bool aIsInverted = false)
    {
        m_FearStormOrbData = aFearStormOrbData;
        m_FearStormOrbDamage = aFearStormOrbDamage;
        // Copied into a float field, so negating it below leaves the shared orb data untouched.
        m_AnglePerSecond = m_FearStormOrbData.m_AnglePerSecond;
        // Must come after the copy. Flipping the sign reverses the turn direction.
        invertAngle(aIsInverted);
        m_IsSpiral = aIsSpiral;

        // The launch direction is the orb's current facing, so the spawner must orient the orb
        // before calling Init.
        Shoot(transform.forward, m_FearStormOrbData.m_OrbSpeed, 25.0f);
    }

    /// <summary>
    /// Internal Update Called Once per frame.
    /// </summary>
    protected override void Update()
    {
        transform.position += transform.forward * m_Speed * Time.deltaTime;

        CheckLifeTime();

        Spiral();
    }

    /// <summary>
    /// Behavior of the projectile if it spirals or not.
    /// </summary>
    private void Spiral()
    {
        if (m_IsSpiral)
        {
            // RotateAround turns both position and facing about the hitter's vertical axis, so the
            // forward motion bends into a spiral. At 35 degrees per second and 60 frames per
            // second, that is about 0.58 degrees per frame. Hitter must be non-null whenever
            // spiralling is on.
            transform.RotateAround(m_FearStormOrbDamage.Hitter.transform.position, Vector3.up, m_AnglePerSecond * Time.deltaTime);
        }
    }

    /// <summary>
    /// Checks if movement if clockwise or counterclockwise.
    /// </summary>
    /// <param name="aIsInverted">Clockwise or Counterclockwise.</param>
    private void invertAngle(bool aIsInverted)
    {
        if (aIsInverted)
        {
            m_AnglePerSecond = -m_AnglePerSecond;
        }
    }

    /// <summary>
    /// Kill the projectile.
    /// </summary>
    public override void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject,POOLS.COMBAT_SPECIFIC);
    }

    /// <summary>
    /// On collider hit.
    /// </summary>
    /// <param name="aOther">Other collider.</param>
    protected override void OnHit(Collider aOther)
    {
        // Only knight hits count. Ground and other colliders do not stop the orb.
        if (aOther.gameObject.layer == LayerConstants.KNIGHT)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(FEAR_STORM_WAVE_HIT_SFX, transform, 1f,0f,0f);
            PushBack(m_FearStormOrbData.m_OrbPushbackForceMultiplier, aOther.GetComponent<Rigidbody>(), transform.forward, false);

            MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormOrbData.m_HitFX, transform.position, Quaternion.identity.eulerAngles, m_FearStormOrbData.m_HitFXDuration,POOLS.COMBAT_SPECIFIC,-1f,false);

            aOther.gameObject.GetComponent<CharacterController>().ReceiveHit(m_FearStormOrbDamage);
            Kill();
        }
    }
}
