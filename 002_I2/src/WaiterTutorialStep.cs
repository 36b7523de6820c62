/*
 * Tutorial step that completes itself m_WaitTime seconds after Begin, using a coroutine run on the
 * shared CoroutineManager.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;


public class WaiterTutorialStep : AbstractTutorialStep
{
    public float m_WaitTime;

    #region Unity Listener
    public override void Begin(bool aReset = false)
    {        
        base.Begin(false);
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitBeforeComplete());
    }


    IEnumerator WaitBeforeComplete()
    {
        yield return new WaitForSeconds(m_WaitTime);
        Complete();        
    }

    #endregion
    

    /// <summary>
    /// Dialog completion does nothing here; only the timer completes the step.
    /// </summary>
    protected override void OnDialogCompleted()
    {
    }
}
