/*
 * Drives the Iron Hair visual sequences on the knight. Init records the caster, collects its
 * helmet, chest, base and shield renderers, gives them to the player in and out sequences and
 * plays the in sequence at once. PlayOutSequence later plays the out sequence, so Init must come
 * first to give it its renderers.
 */
using System.Collections.Generic;
using UnityEngine;

public class IronHairSequence : MonoBehaviour
{
    public List<Renderer>   m_PlayerRenderers;
    public FxSequence       m_FxSequencePlayerIn;
    public FxSequence       m_FxSequencePlayerOut;
    public FxSequence       m_FxSequenceHairIn;
    public FxSequence       m_FxSequenceHairOut;

    public bool             m_DebugPlaySequenceOut = false;
    
    // PRIVATE
    private KnightController m_Caster;

    public void Init(KnightController a_Caster)
    {
        m_Caster = a_Caster;
        // Replaces any list set in the inspector with these four renderers.
        m_PlayerRenderers = new List<Renderer>();
        
        m_PlayerRenderers.Add(a_Caster.KnightVisualRef.m_HelmetPart);
        m_PlayerRenderers.Add(a_Caster.KnightVisualRef.m_ChestPart);
        m_PlayerRenderers.Add(a_Caster.KnightVisualRef.m_BasePart);
        m_PlayerRenderers.Add(a_Caster.KnightVisualRef.m_ShieldPart);

        // Initialize Materials
        m_FxSequencePlayerIn.AssignRenderers(m_PlayerRenderers);
        m_FxSequencePlayerOut.AssignRenderers(m_PlayerRenderers);

        m_FxSequencePlayerIn.Play();
    }

    public void PlayOutSequence()
    {
        m_FxSequencePlayerOut.Play();
    }
}
