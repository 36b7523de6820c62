/*
 * Plays in and out clips on the object's Animator and enables or disables the listed screen
 * buttons. After the clip's length, it fires the queued completion callbacks once with the
 * object's UIScreen. PlayAnimIn also runs from OnEnable when m_PlayAnimInOnEnable is set.
 */
using System;
using System.Collections;
using UnityEngine;

public class LegoNexScreenAnimator : MonoBehaviour
{
    public AnimationClip m_AnimationIn;
    public AnimationClip m_AnimationOut;
    public bool m_PlayAnimInOnEnable = false;
    public ButtonIgloo[] m_ScreenBtn;

    private AnimationClip m_CurrentAnim = null;
    private Animator m_Animator = null;

    public event Action<FrimaEngine.UIScreen> OnAnimComplete;

    void Awake()
    {
        m_Animator = this.gameObject.GetComponent<Animator>();        
    }

    void OnEnable()
    {
        if (m_PlayAnimInOnEnable)
        {
            PlayAnimIn();
        }
    }

    public void PlayAnimOut(Action<FrimaEngine.UIScreen> aOnAnimComplete = null)
    {
        for (int i = 0; i < m_ScreenBtn.Length; ++i)
        {
            m_ScreenBtn[i].enabled = false;
        }
        PlayAnim(m_AnimationOut, aOnAnimComplete);
    }

    public void PlayAnimIn(Action<FrimaEngine.UIScreen> aOnAnimComplete = null)
    {
        for (int i = 0; i < m_ScreenBtn.Length; ++i)
        {
            m_ScreenBtn[i].enabled = true;
        }
        PlayAnim(m_AnimationIn, aOnAnimComplete);
    }

    public void PlayAnim(AnimationClip aAnim, Action<FrimaEngine.UIScreen> aOnAnimComplete)
    {
        // Callbacks accumulate in the event until AnimFinished clears it. A new PlayAnim stops the
        // previous timer, but the earlier callbacks still run when this animation ends.
        OnAnimComplete += aOnAnimComplete;
        StopAllCoroutines();
        // A missing clip completes at once, so callers are still notified.
        if (aAnim == null)
        {
            AnimFinished();
            return;
        }

        m_CurrentAnim = aAnim;
        // The Animator state is looked up by the clip's name, so the state must be named like the
        // clip.
        m_Animator.Play(m_CurrentAnim.name);
        StartCoroutine(CheckAnimPlaying());
    }

    IEnumerator CheckAnimPlaying()
    {
        // Completion is timed by the clip's length in scaled time, not read back from the
        // Animator.
        yield return new WaitForSeconds(m_CurrentAnim.length);
        AnimFinished();
    }

    private void AnimFinished()
    {
        m_CurrentAnim = null;
        if (OnAnimComplete != null)
        {
            FrimaEngine.UIScreen l_UI = this.gameObject.GetComponent<FrimaEngine.UIScreen>();
            OnAnimComplete(l_UI);
        }
        // The event is cleared after invoking, so registered callbacks do not run again on the
        // next animation.
        OnAnimComplete = null;
    }
}
