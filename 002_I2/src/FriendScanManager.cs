/*
 * Opens the friend scan screen as a widget when this object starts.
 */
using UnityEngine;
using FrimaEngine;
using TMPro;

public class FriendScanManager : UnityBehaviour {
	// Use this for initialization
	void Start () {
		MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.FriendScanScreen, null);
	}

}
