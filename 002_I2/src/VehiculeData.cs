/*
 * Describes a knight type's vehicle as a ScriptableObject asset: a localized name and description,
 * ability texts, upgradeable parts with per-level cost and upgrade duration lists, and a mesh
 * resource.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;

[Serializable]
public class VehiculeData : ScriptableObject
{
    public LocalizationID m_NameLocID;
    public LocalizationID m_DescriptionLocID;

    public EKnightType                      KnightType;
    public List<VehiculeAbility>            m_VehiculeAbility;

	public List<VehiculePart>				m_VehiculePart;

    public RData                            VehiculeMesh;
}

[Serializable]
public class VehiculeAbility
{
    public string           Name;
    public string           Description;
}

[Serializable]
public class VehiculePart
{
	public EBlueprintVehiclePartType	PartType;
	public LocalizationID m_NameLocID	;
	public List<int>					CostByLevel;
	public	List<int>					UpgradeDurationByLevel;
	public RData						BlueprintRef;
    public string                       m_BlueprintSprite;

	[HideInInspector]
	public int							m_IndexInArray = 0;

	public int							BlueprintCountRequired
	{
		get
		{
			// Reads the referenced VehicleBlueprint's m_MaxStackSize; a target of another type
			// makes the cast null.
			return (BlueprintRef.target as VehicleBlueprint).m_MaxStackSize;
		}
	}
}
