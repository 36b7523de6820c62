/*
 * Serializable data holder pairing a knight type with four intro cutscene resources, with no
 * behaviour.
 */
using UnityEngine;
using System;

[Serializable]
public class FortrexIntroContainer
{
    public EKnightType m_KnightIntro;
    public FrimaEngine.RData m_FortrexIntroCutscene;
    public FrimaEngine.RData m_OnFootIntroCutscene;
    public FrimaEngine.RData m_KnightVehicleIntroCutscene;
    public FrimaEngine.RData m_CaveOfGloomIntroCutscene;
}
