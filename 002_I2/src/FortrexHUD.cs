/*
 * Button handlers: one swaps a menu with its opener button, and the others ask the screen manager
 * to change scene using the same flags.
 */
using UnityEngine;

public class FortrexHUD : MonoBehaviour 
{   
    public ButtonIgloo FortrexButton;
	public GameObject FortrexMenu;

	/// <summary>
	/// Toggle active of the Fortrex menu
	/// </summary>
	public void OnClickFortrexButton()
	{
        // Reads the menu state before flipping it, so the button shows exactly when the menu
        // closes.
        FortrexButton.gameObject.SetActive(FortrexMenu.activeSelf);
        FortrexMenu.SetActive(!FortrexMenu.activeSelf);
	}

    public void OnClickPowerCollection()
    {
        // Only this scene change carries screen info.
        ScreenInfo powerCollScreenInfo = new ScreenInfo(EScreen.PowerCollectionScreen, null);
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.PowerCollection, true, powerCollScreenInfo, true, false, true);
    }

    public void OnClickGarage()
    {
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.Garage, true, null, true, false, true);
    }

    public void OnClickEncyclopedia()
    {
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.Encyclopedia, true, null, true, false, true);
    }
}
