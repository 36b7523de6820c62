/*
 * Tuning values read by GooGeyserPower: FX references, hitzone timings in seconds, damage,
 * levitation, camera shake, the slow effect and two sound linkage names.
 */
using UnityEngine;
using FrimaEngine;

public class GooGeyserData : PowerData
{
    public RData m_ActivateFx;
    public RData m_ImpactFx;
    public RData m_CasterAuraFx;
    public RData m_TrailFx;
    public RData m_SlowFx;

    /// <summary>
    /// GooGeyserPower waits m_HitzoneSpawnDuration before enabling the hitzone, then keeps it
    /// active for m_HitzoneDuration.
    /// </summary>
    public float m_HitzoneSpawnDuration = 2f;
    public float m_HitzoneDuration = 2.25f;

    public int m_FlatDamage = 75;
    public float m_RatioDamage = 9f;
    public float m_AscensionDuration = 0.25f;
    public float m_LevitateDuration = 2.5f;
    public float m_LevitationY = 6f;
    public float m_ActivateFxDuration = 5.4f;
    public float m_HitzoneSpawningDistance = 4f;
    public float m_CameraShakeDuration = 2f;
    public float m_CameraShakeIntensity = 60f;
    public float m_CameraShakeDamping = 0.75f;

    /// <summary>
    /// Passed through PowerUtil.GetNegatifEffect with the power colour to produce the slow's speed
    /// multiplier.
    /// </summary>
    public float m_SlowDown = -0.3f;
    public float m_SlowDownDuration = 6f;

    public string m_CrackSfxLinkage = "GooGeyser_Crack";
    public string m_GeyserSfxLinkage = "GooGeyser_Geyser";
}
