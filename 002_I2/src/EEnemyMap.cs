/// <summary>
/// Maps EEnemy keys to RData through one lazily loaded, shared mapper instance.
/// </summary>
public class EEnemyMap : FrimaEngine.EnumMapper<EEnemy, FrimaEngine.RData>
{
	private static EEnemyMap m_Mapper = null;
	public static EEnemyMap Value
	{
		get
		{
			if(m_Mapper == null)
			{
				// If the target is not an EEnemyMap, the cast yields null, so loading repeats on
				// the next access.
				m_Mapper = new FrimaEngine.RData("2612a6cff205af84090a657025f6ea18").target as EEnemyMap;
			}
			return m_Mapper;
		}
	}
	public static FrimaEngine.RData GetValue(EEnemy aKey)
	{
		return Value[aKey];
	}
}
