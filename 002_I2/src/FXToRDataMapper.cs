/*
 * Lazily loads and caches an enum-keyed map from effect identifiers to resource entries; GetValue
 * indexes it directly.
 */
using UnityEngine;

public class FXToRDataMapper : FrimaEngine.EnumMapper<EFX, FrimaEngine.RData>
{
	private static FXToRDataMapper m_Mapper = null;

	public static FXToRDataMapper Value
	{
		get
		{
			if(m_Mapper == null)
			{
				m_Mapper = new FrimaEngine.RData("5a7d0000770275c4c82cb5abba5b9655").target as FXToRDataMapper;
			}

			return m_Mapper;
		}
	}

	public static FrimaEngine.RData GetValue(EFX aKey)
	{
		return Value[aKey];
	}
}
