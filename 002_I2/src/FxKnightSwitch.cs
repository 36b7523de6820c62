/*
 * Points an effect sequence at a knight's helmet, chest, base, weapon and shield parts, then plays
 * it; nothing happens when no sequence is assigned.
 */
using UnityEngine;

public class FxKnightSwitch : MonoBehaviour
{
    public FxSequence m_FXSequence;

    public void Init(KnightVisualReference aVisualReference)
    {
        if (m_FXSequence != null)
        {
            // Clearing first means a repeated Init replaces the six entries instead of appending
            // more.
            m_FXSequence.fxRendererIndexes.Clear();
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_HelmetPart, 0));
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_ChestPart, 0));
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_BasePart, 0));
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_WeaponPart, 0));
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_ShieldPart, 0));
            // The shield part is added a second time, with 1 in place of 0.
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_ShieldPart, 1));

            m_FXSequence.Play();
        }
    }
}
