/*
 * Asset describing a power: identity, type, shield borders, recharge and duration, localization,
 * visuals and preload lists. Init resolves the stored script type name and records a release date,
 * and CompareTo orders powers by CollectionID.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using I2.Loc;
using UnityEngine;

[Serializable]
public class PowerData : ScriptableObject
{
    [HideInInspector]
    public string PowerScriptClassName;
    [HideInInspector]
    public string m_AssemblyQualifiedName;
    /// <summary>
    /// Stays null until Init resolves it, and also when Type.GetType cannot resolve the name.
    /// </summary>
    public Type m_PowerScriptClass;

    public EPower PowerID;

    public EPowerType m_PowerType;
    public string ShieldBorderID;

    public int CollectionID;
    public string[] AdditionnalShieldBorderID;

    public int RechargeRate;
    public float Duration;

    public bool m_WantDissolveSpawnIn;

    /// <summary>
    /// Using UnscaledTime when pausing the game
    /// Hack N Slash => true
    /// Boss Fights => false
    /// </summary>
    public bool m_UseUnscaledDeltaTime;

    public string PowerNameID;
    public LocalizationID m_PowerNameLocID;
    public LocalizationID m_PowerDescLocID;
    public float m_WaitingTimeFadeParticules = -1;
    
    public EPowerColor PowerColor;
    public PowerOutro Outro;
    public RData PowerShieldTexture;
    public RData UltimatePowerMeshLowRezPrefab;
    public RData UltimatePowerMeshHiRezPrefab;
    public RData PowerPreviewImageTexture;

    public List<PreloadingData> ToPreload;
    public List<EnemyPreloadingData> EnemiesToPreload;
    public List<RData> SoundBankToLoad;

    public String LocalizedName
    {
        get
        {
            return LocalizationManager.GetTermTranslation(PowerNameID);
        }
    }

    // Using to determine if a power hasn't been scanned in x amount of months
    [SerializeField]
    public long m_ReleaseDate;

    public void Init(DateTime aReleaseDate)
    {
        if (m_AssemblyQualifiedName != null)            
            m_PowerScriptClass = Type.GetType(m_AssemblyQualifiedName);

        // Stored as a Windows file time in UTC, a count of 100-nanosecond intervals since 1601, so
        // it serializes as a plain long.
        m_ReleaseDate = aReleaseDate.ToFileTimeUtc();
    }

    /// <summary>
    /// The default allows every scan; subclasses can override it to block one.
    /// </summary>
    public virtual bool PreScanCheck()
    {
        return true;
    }

    /**
     * Will make power sorted by ascending collectionId per default
     **/
    public int CompareTo(object obj)
    {
        // Any PowerData sorts after null; e.g. CollectionID 3 against 7 returns a negative value,
        // and a non-PowerData argument throws.
        if (obj == null) return 1;

        PowerData otherPowerData = obj as PowerData;
        if (otherPowerData != null)
        {

            return CollectionID.CompareTo(otherPowerData.CollectionID);
        }
        else
        {
            throw new ArgumentException("Object is not a PowerData");
        }
    }
}
