/*
 * Stone material FX, optional entry and exit sound names, and the shatter FX.
 */
using FrimaEngine;

public class PetrifiedEffectData : StatusEffectData
{
    public RData m_PowerMaterial;
    public string m_InSfxLinkage = string.Empty;
    public string m_OutSfxLinkage = string.Empty;
    public RData m_StoneStunSmallExplodeFX;
}
