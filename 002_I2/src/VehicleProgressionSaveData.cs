/*
 * Save record tying a knight to an array of vehicle part states.
 */
using System;

[Serializable]
public struct VehicleProgressionSaveData
{
    public EKnightType m_Knight;
    public VehiclePartProgressionSaveData[] m_VehiclePartProgression;
}
