/*
 * Quit button handler that asks the screen manager to go back.
 */
using FrimaEngine;
using UnityEngine;

public class HUD : UIScreen
{
    public void QuitButton_OnClick()
    {
        UnityScreenManagerGame.Instance.GoBack(true);
    }
}
