using FrimaEngine;
using System.Collections;
using UnityEngine;

/// <summary>
/// Class that controles behaviour of the shield of absorbtion FX.
/// </summary>
public class ShieldOfAbsorbtionFX : MonoBehaviour
{
    /// <summary>
    /// Particle system component.
    /// </summary>
    public GameObject m_Activate;

    /// <summary>
    /// Particle system component.
    /// </summary>
    public ParticleSystem m_ActivateParticleSystem;

    /// <summary>
    /// Object that gets launched in the air.
    /// </summary>
    public GameObject m_Projectile;

    /// <summary>
    /// Speed at which the projectiles moves when launched.
    /// </summary>
    public float m_ProjectileSpeed = 5.0f;

    /// <summary>
    /// Delay after which the projectile gets launched.
    /// </summary>
    public float m_ProjectileDelay = 3.0f;

    /// <summary>
    /// Running projectile delay coroutine.
    /// </summary>
    private Coroutine m_ProjectileDelayCoroutine;

    // Use this for initialization
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        if (m_Projectile.activeSelf)
        {
            // MoveTowards toward a point one unit above moves exactly m_ProjectileSpeed times
            // deltaTime, capped at one unit per frame. At 5 units per second and 0.02 s, that is
            // 0.1 units.
            m_Projectile.transform.position = Vector3.MoveTowards(m_Projectile.transform.position, m_Projectile.transform.position + Vector3.up, m_ProjectileSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Activate FX of the shield of absorbtion.
    /// </summary>
    public void Activate()
    {
        // Hidden until the launch delay ends, so Update does not move it early.
        m_Projectile.SetActive(false);

        // Clear, then Stop, then Play restarts the effect from empty, even if an earlier
        // activation is still playing.
        m_ActivateParticleSystem.Clear();
        m_ActivateParticleSystem.Stop();
        m_ActivateParticleSystem.Play();

        m_ProjectileDelayCoroutine = StartCoroutine(ProjectileDelay());
    }

    /// <summary>
    /// Delays launching the projectile.
    /// </summary>
    IEnumerator ProjectileDelay()
    {
        yield return new WaitForSeconds(m_ProjectileDelay);

        m_Projectile.SetActive(true);
        // Detached so it rises in world space, apart from this FX. Placed after detaching so it
        // starts at the FX position.
        m_Projectile.transform.SetParent(null);
        m_Projectile.transform.position = transform.position;
    }

    /// <summary>
    /// Kills the FX.
    /// </summary>
    public void Kill()
    {
        if (m_ProjectileDelayCoroutine != null)
        {
            // Cancels a launch that has not happened yet, so a killed FX never shows the
            // projectile.
            StopCoroutine(m_ProjectileDelayCoroutine);
            m_ProjectileDelayCoroutine = null;
        }
        m_Projectile.SetActive(false);
    }
}
