/*
 * Trail effect settings plus the two damage values that StormDragonPower computes at unleash.
 */
using UnityEngine;

public class StormDragonTrailEffectData : TrailEffectData
{
    #region Class & Subclass Variables
    public int m_ExplodeDamage;
    public int m_ElectrocuteDamage;
    #endregion
}
