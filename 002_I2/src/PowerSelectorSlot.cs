/*
 * One slot of the three-slot loadout. It shows a power icon, switches between highlighted and
 * plain sprites with a scale tween, and owns one pooled highlight effect while selected.
 * SetSelectedPower creates the effect only when none is held, and UnSelectPower returns it to the
 * "UISpecific" pool and clears the reference. Availability only toggles the slot button.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class PowerSelectorSlot : MonoBehaviour
{
    private const string SLOT_SELECTED = "UiPowerHudSelected_Ui";
    private const string SLOT_UNSELECTED = "UiPowerHud_Ui";
	private const string SLOT_DISABLED = "UiPowerHud_Ui";
    
    public PowerIcon m_PowerIcon;
    public ImageIgloo m_SelectedState;
    public ButtonIgloo m_Button;
    
	public TweenScale m_tweenScale;
	public ImageIgloo m_selectorImage;
	public int m_SelectorID;

    private GameObject mSelectedFX;

    public void Start()
    {
        List<PowerData> l_PowerUnlockedReleasedCount = PowerUtil.GetAllUnlockedReleasedPower();
        // Slots are numbered from 0 by m_SelectorID. Example: with one unlocked released power,
        // slots 1 and 2 are disabled and slot 0 stays usable.
        if(l_PowerUnlockedReleasedCount.Count < 3 && m_SelectorID == 2)
        {
             SetAvailable(false);
        }

        if(l_PowerUnlockedReleasedCount.Count < 2 && m_SelectorID == 1)
        {
            SetAvailable(false);
        }
    }

	public void SetPower(EPower aPower)
	{
		m_PowerIcon.SetPower(aPower);
	}

	public void SetSelectedPower()
	{
		// The effect is spawned once and reused while held, so repeated calls do not stack
		// effects.
		if(mSelectedFX == null)
		{
            mSelectedFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_POWER_ACTIVE, Vector3.zero, Vector3.zero, 0f, "UISpecific", -1f, false).gameObject;
            mSelectedFX.transform.parent = transform;
            mSelectedFX.transform.localPosition = Vector3.zero;
            mSelectedFX.transform.localPosition = new Vector3(0f, -150f, 0f);
			// The scale is large to match the slot's UI space. UnSelectPower resets it to one
			// before the effect is reused from the pool.
			mSelectedFX.transform.localScale = new Vector3(700f, 700f, 500f);
        }
        
		m_tweenScale.enabled = true;
        m_tweenScale.PlayForward();
		m_selectorImage.ChangeSprite(SLOT_SELECTED);
		m_selectorImage.Refresh();
    }

    public void UnSelectPower()
	{
		if(mSelectedFX != null)
		{
            // The reference is cleared after pooling, so the next selection takes a fresh effect
            // from the pool.
            MonoSingleton<FXManager>.Instance.AddToPool(mSelectedFX, "UISpecific");
            mSelectedFX.transform.localScale = Vector3.one;
            mSelectedFX = null;
        }
        
		m_tweenScale.enabled = true;
        m_tweenScale.PlayReverse();
		m_selectorImage.ChangeSprite(SLOT_UNSELECTED);
		m_selectorImage.Refresh();
    }

	public bool PowerIsSelected()
	{
		// False both when the slot has no icon and when it holds EPower.NONE.
		return (m_PowerIcon != null) && (m_PowerIcon.Power != EPower.NONE);
	}

	public void SetAvailable(bool aAvailable)
	{
        if (aAvailable)
        {
            m_Button.enabled = true;
        }
        else
        {
            m_Button.enabled = false;
        }
    }
}
