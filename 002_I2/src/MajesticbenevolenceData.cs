using FrimaEngine;

using UnityEngine;

/// <summary>
/// Tuning for the chicken power: count, spawn interval, heal amount, distance bands, spawn height
/// and lifetime values.
/// </summary>
public class MajesticBenevolenceData : PowerData
{
    public int ChickenCount = 0;
    public float ChickenSpawnFrequency;
    public float ChickenHealValue;

    public float[] m_ElementDistanceList = new float[] { 5f, 10f, 15f };
    public float m_ElementStartingY = 10.0f;
    public float m_ElementDuration = 10.0f;
    public float m_ElementDurationOffset = 1.0f;
}
