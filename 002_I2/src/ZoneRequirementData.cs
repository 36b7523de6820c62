/*
 * Requirements, set in the inspector, for unlocking a zone, with a static check against the
 * player's progression.
 */
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class ZoneRequirementData : ScriptableObject
{   
    public LocalizationID m_NameLocID;
    public EZone Zone;
    public List<EKnightType> KnightRequired;
    public List<RData> m_MissionRequiredData;
    public List<EKnightType> VehicleRequired;
    
    public int LevelRequired;

    public static bool AreRequirementsFulfilled(ZoneRequirementData requirements)
    {
        bool fulfilled = false;
        // Passes when requirements is null or destroyed. Otherwise the level must be at least
        // LevelRequired and every listed knight, mission and vehicle must be unlocked, completed
        // or built; empty lists pass. Checks stop at the first failure, so level 4 against
        // LevelRequired 5 fails without reading the lists.
        if (!requirements 
            || (MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel >= requirements.LevelRequired
            && requirements.KnightRequired.TrueForAll(e => MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(e))
            && requirements.m_MissionRequiredData.TrueForAll(e => MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted((e.target as MissionData).Id))
            && requirements.VehicleRequired.TrueForAll(e => MonoSingleton<ProgressionManager>.Instance.IsVehicleBuilt(e))))
        {
            fulfilled = true;
        }
        return fulfilled;
    }
}
