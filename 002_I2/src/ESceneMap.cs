/*
 * Lazily loads and caches an enum-keyed resource map for scenes and returns a scene's entry by
 * direct indexing, with no check for missing keys.
 */
using UnityEngine;

public class ESceneMap : FrimaEngine.EnumMapper<EScene, FrimaEngine.RData>
{
	private static ESceneMap m_Mapper = null;

	public static ESceneMap Value
	{
		get
		{
			if(m_Mapper == null)
			{
				m_Mapper = new FrimaEngine.RData("4cb8749c222be994db6a6fd806735b90").target as ESceneMap;
			}

			return m_Mapper;
		}
	}

	public static FrimaEngine.RData GetValue(EScene aKey)
	{
		return Value[aKey];
	}
}
