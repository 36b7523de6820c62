/*
 * A static lookup from knight type to resource data, loaded from one asset the first time Value is
 * read and cached after that. GetAllKnightData and GetKnightRDataList cover every EKnightType
 * except None, in the order System.Enum.GetValues returns them.
 */
using System.Collections.Generic;
using FrimaEngine;


public class EKnightMap : EnumMapper<EKnightType,RData> 
{
	static private EKnightMap m_Mapper = null;
	static public EKnightMap Value
	{
		get 
		{
			if(m_Mapper == null)
			{
				m_Mapper = new RData("c845db4dbeb1ea245bc9baca60ebe498").target as EKnightMap;
			}
			return m_Mapper;
		}
	}

	static public RData GetValue(EKnightType aKey)
	{
		return Value[aKey];
	}

	static public KnightData GetKnightData(EKnightType aKey)
	{
		// Returns null when the entry's target is not a KnightData.
		return Value[aKey].target as KnightData;
	}

	static public List<KnightData> GetAllKnightData()
	{
		List<KnightData> lList = new List<KnightData>();

		foreach(EKnightType lKnightType in System.Enum.GetValues(typeof(EKnightType)))
		{
			if(lKnightType == EKnightType.None)
				continue;

			lList.Add(GetKnightData(lKnightType));
		}

		return lList;
	}

	static public List<RData> GetKnightRDataList()
	{
		List<RData> lList = new List<RData>();

		foreach(EKnightType lKnightType in System.Enum.GetValues(typeof(EKnightType)))
		{
			if(lKnightType == EKnightType.None)
				continue;

			lList.Add(Value[lKnightType]);
		}

		return lList;
	}
}
