/*
 * Knight asset that extends the shared character values with visuals, names, combo and charge
 * attack tuning, preload lists, effects, a color and per-slot equipment textures, and exposes the
 * names translated through I2 localization.
 */
using System.Collections.Generic;
using FrimaEngine;
using I2.Loc;
using UnityEngine;

public class KnightData : CharacterData
{
    public RData m_VisualReference;
    public string m_KnightSpriteName;

    public string m_KnightFirstName;
    public string m_KnightLastName;
    public LocalizationID m_KnightDescriptionID;

    // Data to compute resulting skill damages
    public float CriticalMultiplier;

    // Data for combo
    public int ChargeAttackMultiplier = 15;
    public int ComboCount = 4;
    public float ComboLastHitAttackMultiplier = 2.0f;
    public float NormalAttackPowerGain = 1.0f;
    public float ChargedAttackPowerGain = 1.5f;
    public float ChargeDelayTime = 0.2f;

    public List<PreloadingData> ToPreload;

    public RData m_SpecificHitFX;
    public RData m_SwitchKnightFX;

    public float m_ChargeReadyDelay = 1.5f;
    public float m_ChargeAttackHitDelay = 0.05f;
    public bool m_IsUsingChargeAttackCoroutine = true;

    public Color m_Color;

    public EquipmentTextureInfo[] m_BaseTextures;
    public EquipmentTextureInfo[] m_ChestTextures;
    public EquipmentTextureInfo[] m_HelmetTextures;
    public EquipmentTextureInfo[] m_WeaponTextures;

    public string LocalizedFirstName
    {
        get
        {
            // The stored first name is appended to a fixed Cutscene/Character/ prefix to form the
            // term, e.g. a name N looks up Cutscene/Character/N; the last name below uses the same
            // prefix.
            return LocalizationManager.GetTermTranslation("Cutscene/Character/" + m_KnightFirstName);
        }
    }

    public string LocalizedLastName
    {
        get
        {
            return LocalizationManager.GetTermTranslation("Cutscene/Character/" + m_KnightLastName);
        }
    }
}
