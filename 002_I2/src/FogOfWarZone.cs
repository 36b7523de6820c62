using FrimaEngine;
using UnityEngine;

/// <summary>
/// class FogOfWarZone.
/// Script attached to the fog planes of the map as alternative of the FogOfWarProps
/// to remove the seams
/// </summary>
public class FogOfWarZone : MonoBehaviour
{
    public EZone m_WorldmapZone;

    private const float m_FadeoutTime = 4.0f;

    /// <summary>
    /// Here 1 means the fog is fully shown and 0 means it is gone, the opposite direction from
    /// FogOfWarProps.
    /// </summary>
    private float m_FadeoutValue = 1.0f;

    void Start()
    {
        if (MonoSingleton<ProgressionManager>.InstanceOrCreate.ZoneProgression.IsZoneUnlocked(m_WorldmapZone))
        {
            m_FadeoutValue = 0.0f;
        }

        // sharedMaterial is used, so every plane sharing this material shows the same fadeout.
        gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat("fadeout", m_FadeoutValue);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if ((m_FadeoutValue >= 0.01f) && MonoSingleton<ProgressionManager>.InstanceOrCreate.ZoneProgression.IsZoneUnlocked(m_WorldmapZone))
        {
            // At 0.25 per second, the fog clears in about four seconds.
            m_FadeoutValue -= Time.deltaTime * 0.25f;

            if(m_FadeoutValue <= 0.01f)
            {
                m_FadeoutValue = 0.0f;
            }

            gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat("fadeout", m_FadeoutValue);
        }
    }
}
