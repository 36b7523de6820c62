/*
 * While the tutorial is active, forces the ButtonIgloo's interactable flag to
 * EnableButtonWhenRequirementNotMet until the current sub-step reaches MinimalStepToReach. After
 * that it leaves the flag untouched.
 */
using UnityEngine;
using FrimaEngine;

public class TutorialProgressionButtonInterractebleController : MonoBehaviour {

	public ETutorialStep MinimalStepToReach;
	public bool EnableButtonWhenRequirementNotMet;

	private ButtonIgloo mButton;

	// Use this for initialization
	void Awake () 
	{
		if(true == MonoSingleton<TutorialManager>.IsInstantiated && true == MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
		{
			mButton = GetComponent<ButtonIgloo>();
		}
		else
		{
			// With no active tutorial at Awake, the component disables itself, so Update does not
			// run and mButton stays unset.
			this.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(true == MonoSingleton<TutorialManager>.IsInstantiated && true == MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
		{
			// This compares the enum's underlying values, so tutorial steps must be declared in
			// progression order.
			if(MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() < MinimalStepToReach)
			{
				mButton.interactable = EnableButtonWhenRequirementNotMet;
			}
		}
	}
}
