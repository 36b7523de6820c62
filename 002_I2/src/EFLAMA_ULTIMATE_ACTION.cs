/// <summary>
/// Ultimate actions, with NONE as 0 followed by six attack values.
/// </summary>
public enum EFLAMA_ULTIMATE_ACTION
{
	NONE,
	FIRE_HAMMER_1,
	FIRE_HAMMER_3,
	ICE_DRAGON,
	HAMMER_BOMB,
	FIRE_CYCLONE,
	SLIME_BLAST,
}
