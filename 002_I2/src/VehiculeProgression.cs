/*
 * Serializable vehicle save state for one knight type. The parts list is indexed by
 * EBlueprintVehiclePartType value.
 */
using System.Collections.Generic;

[System.Serializable]
public class VehiculeProgression
{
    public EKnightType m_KnightType;

    public List<VehiculePartProgression> m_Parts = new List<VehiculePartProgression>();
    
    /// <summary>
    /// True when every part is placed; an empty list also returns true.
    /// </summary>
    public bool IsVehiculeFullyBuilded()
    {
        for (int i = 0; i < m_Parts.Count; i++)
        {
            if (m_Parts[i].IsPlacedOnVehicule == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Truncated integer average of part levels: levels 3, 4 and 4 give 11 / 3 = 3. An empty list
    /// gives 0.
    /// </summary>
    public int GetVehicleLevel()
    {
        int level = 0;
        for (int i = 0; i < m_Parts.Count; i++)
        {
            level += m_Parts[i].CurrentLevel;
        }

        level = level / (m_Parts.Count != 0 ? m_Parts.Count : 1);

        return level;
    }

    /// <summary>
    /// Returns null only for an empty list; any other out-of-range part type throws.
    /// </summary>
    public VehiculePartProgression GetPartProgressionByVehiclePartType(EBlueprintVehiclePartType aPartType)
    {
        if (m_Parts.Count == 0)
        {
            return null;
        }

        return m_Parts[(int)aPartType];
    }

    /// <summary>
    /// A part placed on the vehicle counts as built even when IsBuilded is false.
    /// </summary>
    public bool IsVehiclePartBuilt(EBlueprintVehiclePartType aPartType)
    {
        bool returnValue = false;

        var vehiculePart = m_Parts[(int)aPartType];
        if (vehiculePart.IsBuilded || vehiculePart.IsPlacedOnVehicule)
        {
            returnValue = true;
        }

        return returnValue;
    }
}
