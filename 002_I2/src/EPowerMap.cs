/*
 * Lazily loads and caches an enum-keyed resource map for powers, then resolves a power to its
 * resource entry or its PowerData.
 */
using System.Collections.Generic;
using UnityEngine;

public class EPowerMap : FrimaEngine.EnumMapper<EPower, FrimaEngine.RData>
{
	private static EPowerMap m_Mapper = null;

	public static EPowerMap Value
	{
		get
		{
			if(m_Mapper == null)
			{
				m_Mapper = new FrimaEngine.RData("02bf6f5a6ea7e0d4a903c7ff6b4c1165").target as EPowerMap;
			}

			return m_Mapper;
		}
	}

	public static FrimaEngine.RData GetValue(EPower aKey)
	{
		// Checks the serialized keys first, so an unmapped power returns null instead of going
		// through the indexer.
		return Value.m_SerializedT.Contains(aKey) ? Value[aKey] : null;
	}

	public static PowerData GetPowerData(EPower aKey)
	{
		// Also returns null when the entry's target is not a PowerData.
		return Value.m_SerializedT.Contains(aKey) ? Value[aKey].target as PowerData : null;
	}

	public static List<FrimaEngine.RData> GetPowerRDataList()
	{
		List<FrimaEngine.RData> lRes = new List<FrimaEngine.RData>();
		foreach(EPower lType in System.Enum.GetValues(typeof(EPower)))
		{
			// None first always.
			if(lType == EPower.NONE)
			{
				// Every other value is indexed directly, without a Contains check.
				continue;
			}

			lRes.Add(Value[lType]);
		}

		return lRes;
	}
}
