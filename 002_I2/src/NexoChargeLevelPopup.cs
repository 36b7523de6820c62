/*
 * Popup that runs an optional callback supplied by its opener and then hides itself when its back
 * button is clicked.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class NexoChargeLevelPopup : UIScreen
{
    private Action m_Callback;

    public override void InitInfos( object a_Infos )
    {
        object[] infos = a_Infos as object[];
        // Index 0 must hold an Action or null; a value of another type makes the cast throw.
        m_Callback = (Action)(infos[0]);
    }

    public void BackButtonClick()
    {
        if(m_Callback != null)
        {
            m_Callback.Invoke();
        }

        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }
}
