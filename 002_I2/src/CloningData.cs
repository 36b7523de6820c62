/*
 * Clone count and HP, plus fade times for the looping sound, used by CloningPower.
 */
using FrimaEngine;

public class CloningData : PowerData
{
    public int m_CloneMaxHP;

    public int m_CloneCount = 3;

    public float m_LoopSfxSpawnInDuration = 0.5f;
    public float m_LoopSfxSpawnOutDuration = 1f;
    public string m_LoopSfxLinkage = "MagicLoop_Sfx";
}
