using System.Collections.Generic;

/// <summary>
/// This class handle the progression of all vehicle. We will use progression
/// for gold upgrade.
/// </summary>
[System.Serializable]
public class GarageProgressionManager
{
    #region fields
    /// <summary>
    /// At most one entry per knight type; lookups append missing ones.
    /// </summary>
    public List<VehiculeProgression> m_VehicleProgressionByKnight;
    #endregion

    #region methods
    /// <summary>
    /// Init the progression for a knight.
    /// </summary>
    /// <param name="aKnightType">A knight type.</param>
    /// <returns>Always return the progression.</returns>
    public VehiculeProgression InitVehiculeProgression(EKnightType aKnightType)
    {
        for (int i = 0; i < m_VehicleProgressionByKnight.Count; ++i)
        {
            if (m_VehicleProgressionByKnight[i].m_KnightType == aKnightType)
            {
                return m_VehicleProgressionByKnight[i];
            }
        }

        VehiculeProgression lKnightProgression = new VehiculeProgression();
        lKnightProgression.m_KnightType = aKnightType;
        m_VehicleProgressionByKnight.Add(lKnightProgression);

        return lKnightProgression;
    }

    /// <summary>
    /// Return the knights progression.
    /// </summary>
    /// <param name="aKnightType">A knight type to look for.</param>
    /// <returns>A VehiculeProgression.</returns>
    public VehiculeProgression GetVehiculeProgressionByKnight(EKnightType aKnightType)
    {
        for (int i = 0; i < m_VehicleProgressionByKnight.Count; ++i)
        {
            if (m_VehicleProgressionByKnight[i].m_KnightType == aKnightType)
            {
                return m_VehicleProgressionByKnight[i];
            }
        }

        return InitVehiculeProgression(aKnightType);
    }

    /// <summary>
    /// Later lookups recreate default entries for each knight.
    /// </summary>
    public void ClearCurrentProgression()
    {
        m_VehicleProgressionByKnight.Clear();
    }
    #endregion

    #region testMethod	
    /// <summary>
    /// Used by the blueprint to know if it should be locked/unlocked. 
    /// </summary>
    /// <param name="aPartType">A vehicle part type.</param>
    /// <param name="aKnightType">A knight type.</param>
    /// <returns>True if the part is built for this knight.</returns>
    public bool IsVehiclePartBuildedForKnight(EBlueprintVehiclePartType aPartType, EKnightType aKnightType)
    {
        VehiculeProgression lVehiculeProgression = GetVehiculeProgressionByKnight(aKnightType);
        return lVehiculeProgression.IsVehiclePartBuilt(aPartType);
    }
    #endregion
}
