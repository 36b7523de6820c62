/*
 * Singleton that resolves its RData list into VehiculeData during Init and looks entries up by
 * knight type.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections.Generic;

public class VehiculeManager : MonoSingleton< VehiculeManager >
{
    public List<RData> VehiculeData;

    List<VehiculeData> mVehiculeDataList;

    protected override void Init()
    {
        mVehiculeDataList = new List<VehiculeData>();
        foreach (RData lData in VehiculeData)
        {
            mVehiculeDataList.Add(lData.target as VehiculeData);
        }
    }

	public VehiculeData GetVehiculeDataByKnightType(EKnightType aKnightType)
	{
        foreach (VehiculeData lData in mVehiculeDataList)
		{
			if (lData.KnightType == aKnightType)
				return lData;
		}
		
		// With no match, a new entry holding only the knight type is added, so later calls for
		// that type return this same instance.
		VehiculeData	lNewVehiculeData	= new VehiculeData();
		lNewVehiculeData.KnightType = aKnightType;
		mVehiculeDataList.Add(lNewVehiculeData);
		return lNewVehiculeData;
	}

   }
