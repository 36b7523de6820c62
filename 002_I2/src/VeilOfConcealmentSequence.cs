/*
 * Gathers every SkinnedMeshRenderer under the caster, gives that list to both an intro and an
 * outro FX sequence, and plays the intro at once. The outro plays through PlayOutSequence or the
 * inspector debug toggle. Init must run first so the outro has renderers to act on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VeilOfConcealmentSequence : MonoBehaviour
{
    public List<Renderer> m_PlayerRenderers;

    public FxSequence m_FxSequenceItemIn;
    public FxSequence m_FxSequenceItemOut;
    public bool m_DebugPlaySequenceOut;
    private KnightController m_Caster;


    public void Init(KnightController a_Caster)
    {
        m_Caster = a_Caster;
        GetPlayerRenderers();
        m_FxSequenceItemIn.AssignRenderers(m_PlayerRenderers);

        m_FxSequenceItemOut.AssignRenderers(m_PlayerRenderers);

        m_FxSequenceItemIn.Play();


    }

    public void PlayOutSequence()
    {
        m_FxSequenceItemOut.Play();
    }

    void Update()
    {
        if (m_DebugPlaySequenceOut)
        {
            // The flag is cleared before playing, so one tick of the toggle plays the outro once.
            m_DebugPlaySequenceOut = false;
            m_FxSequenceItemOut.Play();
        }
    }

    private void GetPlayerRenderers()
    {
        Renderer[] allrenderers = m_Caster.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        m_PlayerRenderers = allrenderers.ToList();
    }
}
