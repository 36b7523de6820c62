/// <summary>
/// Layer indices, compared with gameObject.layer. Each is the bit index of the same member of
/// LayerMaskConstants (a mask member is 1 &lt;&lt; index).
/// </summary>
public static class LayerConstants
{
	public const int DEFAULT = 0;
	public const int WATER = 4;
	public const int UI = 5;
	public const int GROUND = 10;
	public const int COMBAT_FOCUS = 11;
	public const int FORTREX = 13;
	public const int ROCK = 14;
	public const int KNIGHT = 15;
	public const int ENEMY = 16;
	public const int CROWD_CONTROLLED_CHARACTER = 17;
	public const int PROJECTILE = 18;
	public const int LOOT = 19;
	public const int ARENA_LIMIT = 20;
	public const int IGNORED_COLLIDERS = 25;
}

/// <summary>
/// Masks cast to int. Bosses are enemies and stay on the ENEMY layer, so BOSS has the same mask.
/// </summary>
public enum ELayerMask
{
	ENEMY = (int)LayerMaskConstants.ENEMY,
	BOSS = (int)LayerMaskConstants.ENEMY,
}
