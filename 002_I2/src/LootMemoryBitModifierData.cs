/// <summary>
/// Factor that LootMemoryBitModifier multiplies into the drop rate.
/// </summary>
public class LootMemoryBitModifierData : StatusEffectData
{		
    public float m_MemoryBitDropRateModifier;
}
