/// <summary>
/// Holds the settings LavaDragonTrailEffect reads: the lava burn's damage and tick interval, and
/// the nova's damage and radius.
/// </summary>
public class LavaDragonTrailEffectData : TrailEffectData
{
    public int m_LavaDamage;
    public float m_LavaHitFrequency;

    public int m_NovaDamage;
    public float m_NovaRadius;
}
