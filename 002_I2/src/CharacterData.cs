/*
 * Asset of values shared by character prefabs, which also keeps an assembly-qualified type name
 * and turns it into a Type on first access.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FrimaEngine;
using UnityEngine;

//Base class for games to stand values common to CharacterController on prefab instance.
public class CharacterData : ScriptableObject
{
    [HideInInspector]
    public string m_CharacterClassName;
    [HideInInspector]
    public string m_AssemblyQualifiedName;

    private Type m_CharacterScriptClass;
    /// <summary>
    /// Resolves m_AssemblyQualifiedName with Type.GetType and caches the result; if resolution
    /// gives null, the lookup runs again on every later access.
    /// </summary>
    public Type CharacterScriptClass
    {
        get
        {
            if (m_CharacterScriptClass == null)
                m_CharacterScriptClass = Type.GetType(m_AssemblyQualifiedName);
            return m_CharacterScriptClass;
        }
    }

    public List<RData> SoundBankToLoad;

    public ETargetType TargetType;
    public EHitStrength HitStrengthResistance;
    public float MoveForce = 100.0f;
}
