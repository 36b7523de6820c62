using FrimaEngine;
using UnityEngine;

/// <summary>
/// Fear Storm Arrow Data.
/// </summary>
[System.Serializable]
public class FearStormArrowData
{
    /// <summary>
    /// Fear Effect when arrow hits player.
    /// </summary>
    public RData m_HitFX;

    /// <summary>
    /// Speed of the arrow.
    /// </summary>
    public float m_ArrowSpeed;

    /// <summary>
    /// Pushback force.
    /// </summary>
    public float m_ArrowPushbackForceMultiplier = 50;

    /// <summary>
    /// Hit fx duration.
    /// </summary>
    public float m_HitFXDuration = 5f;
}

/// <summary>
/// Fear Storm Arrow class for handling it's behavior.
/// </summary>
public class FearStormArrow : DirectProjectile
{
    /// <summary>
    /// Arrow hit sfx.
    /// </summary>
    private const string FEAR_STORM_ARROW_HIT_SFX = "Whiparella_FearStorm_Arrow_Hit_SFX";

    /// <summary>
    /// Arrow moving direction.
    /// </summary>
    private Vector3 m_ArrowDirection;

    /// <summary>
    /// Danger zone fx to play before shooting.
    /// </summary>
    private GameObject m_DangerZone;

    /// <summary>
    /// Fear storm arrow data.
    /// </summary>
    private FearStormArrowData m_FearStormArrowData;

    /// <summary>
    /// Arrow damage.
    /// </summary>
    private HitData m_FearStormArrowDamage;

    /// <summary>
    /// Initialization of the fear storm arrow.
    /// </summary>
    /// <param name="aTarget">Target to hit.</param>
    /// <param name="aFearStormArrowData">Fear storm arrow data.</param>
    /// <param name="aFearStormArrowDamage">Arrow damage.</param>
    public void Init(HitableObject aTarget, FearStormArrowData aFearStormArrowData, HitData aFearStormArrowDamage)
    {
        m_FearStormArrowData = aFearStormArrowData;
        m_FearStormArrowDamage = aFearStormArrowDamage;

        // Aimed once at where the target stands now; the arrow flies straight and does not follow
        // the target's later movement.
        m_ArrowDirection = aTarget.transform.position - transform.position;
        m_ArrowDirection.Normalize();
        Shoot(m_ArrowDirection, m_FearStormArrowData.m_ArrowSpeed, 25.0f);

        // The danger marker stays where the target stood at launch. Kill returns it to its pool,
        // so Init must run before Kill.
        m_DangerZone = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DANGER_ZONE, aTarget.transform.position, Vector3.forward, 0f, POOLS.COMBAT_GENERIC,-1f,false).gameObject; 
    }

    /// <summary>
    /// Kill the projectile.
    /// </summary>
    public override void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(m_DangerZone, POOLS.COMBAT_GENERIC);
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, POOLS.COMBAT_SPECIFIC);
    }

    /// <summary>
    /// On collider hit.
    /// </summary>
    /// <param name="aOther">Other collider.</param>
    protected override void OnHit(Collider aOther)
    {
        // A knight hit pushes the hero along the arrow's facing, plays the hit FX and applies the
        // damage. The hit object needs Rigidbody and CharacterController components.
        if (aOther.gameObject.layer == LayerConstants.KNIGHT)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(FEAR_STORM_ARROW_HIT_SFX, transform, 1f,0f,0f);
            PushBack(m_FearStormArrowData.m_ArrowPushbackForceMultiplier, aOther.GetComponent<Rigidbody>(), transform.forward, false);

            MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormArrowData.m_HitFX, transform.position, Quaternion.identity.eulerAngles, m_FearStormArrowData.m_HitFXDuration,POOLS.COMBAT_SPECIFIC,-1f,false);

            aOther.gameObject.GetComponent<CharacterController>().ReceiveHit(m_FearStormArrowDamage);
            Kill();
        }
        // A ground hit only plays sound and FX. Colliders on any other layer do nothing, and the
        // arrow keeps flying.
        if (aOther.gameObject.layer == LayerConstants.GROUND)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(FEAR_STORM_ARROW_HIT_SFX, transform, 1f, 0f, 0f);
            MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormArrowData.m_HitFX, transform.position, Quaternion.identity.eulerAngles, m_FearStormArrowData.m_HitFXDuration, POOLS.COMBAT_SPECIFIC,-1f,false);
            Kill();
        }
    }
}
