/// <summary>
/// Data holding the miss chance that a blind effect adds.
/// </summary>
public class BlindEffectData : StatusEffectData
{
	public float	mMissChance;
}
