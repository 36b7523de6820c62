/// <summary>
/// Interval, per-hit damage and damage color read by PoisonEffect.
/// </summary>
public class PoisonStatusData : StatusEffectData
{
    public float HitFrequency;    
    public float DamagePerHit;
    public EPowerColor m_DamageColor;
}
