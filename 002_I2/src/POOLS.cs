/// <summary>
/// FXManager pool group names.
/// </summary>
public static class POOLS
{
	public const string COMBAT_GENERIC = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME;
	public const string COMBAT_SPECIFIC = FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME;
	public const string POWER = FXManager.POWER_POOL_GROUP_NAME;
}
