/*
 * Advances the particle system by real elapsed time each frame, so it keeps animating when the
 * game's time scale is slowed or zero.
 */
using UnityEngine;

public class ParticleSystemRealtime : MonoBehaviour 
{
    private float m_LastTime;
    private ParticleSystem m_Particle;

    private void Awake()
    {
        m_Particle = GetComponent<ParticleSystem>();
    }

    private void Start()
    {
        m_LastTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        float l_Time = Time.realtimeSinceStartup - m_LastTime;

        // With restart false, Simulate continues from the current state instead of starting over,
        // and the call includes child systems.
        m_Particle.Simulate(l_Time, true, false);
        
        m_LastTime = Time.realtimeSinceStartup;
    }
}
