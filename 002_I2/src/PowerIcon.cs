/*
 * Drives one power slot in the UI, switching it between selected, available, locked, empty and
 * unlocked looks and playing the matching effects. Each SetIs* call writes m_CurrentState and then
 * styles the slot one of two ways, chosen by inSelector: outside the selector it swaps the Frame
 * sprite, while inside it shows one entry of PowerGridImage. SetPower loads the icon texture
 * through SpriteResourcesManager. DisplayPowerLevel adds a colored star with the star count once
 * the power has progression. The unlock and rescan coroutines spawn pooled effects, hand them back
 * after a delay and then raise OnUnlockSequenceFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using Shared.AllalorEngine.AtlasMaker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerIcon : UnityBehaviour
{
	/// <summary>
	/// Picks the styling path of every state method: false uses the Frame sprite and
	/// SelectedFrameFX, true uses the PowerGridImage entries and EquipFX.
	/// </summary>
	public bool inSelector;

	public enum EPowerIconState
	{
		SELECTED,
		CURRENTLY_SELECTED,
		AVAILABLE,
		LOCKED,
		EMPTY,
		UNLOCKED
	}

	/// <summary>
	/// Raised by OnPowerClick with the current Power; nothing is raised when no handler is
	/// attached.
	/// </summary>
	public event Action<EPower> OnPowerSelected;

	/// <summary>
	/// Raised from PoolScanFX after an unlock or rescan effect has been returned to the pool.
	/// </summary>
	public event Action<PowerIcon> OnUnlockSequenceFinished;
	
	private const string POWER_BASIC_NORMAL_BACKGROUND_SPRITENAME = "UiPowerSlotNormal_Ui";

	private const string POWER_BASIC_SELECTED_BACKGROUND_SPRITENAME = "UiPowerSlotNormalSelected_Ui";

	private const string POWER_EMPTY_SLOT = "UiPowerSlotEmpty_Ui";

	/// <summary>
	/// Indices into PowerGridImage: 0 empty, 1 available (the locked look also uses 1), 2 selected,
	/// 3 currently selected. With fewer than four entries, a state whose index is missing shows no
	/// grid image at all.
	/// </summary>
	private const int POWER_SELECTED_INDEX = 2;

	private const int POWER_CURRENTSELECTED_INDEX = 3;

	private const int POWER_EMPTY_INDEX = 0;

	private const int POWER_AVAILABLE_INDEX = 1;

	public UnityEngine.GameObject EquipFX;

    public UnityEngine.GameObject SelectedFrameFX;

	public Image SimpleImage;

	public ImageIgloo Frame;

	public ButtonIgloo PowerButton;

	public UITweener m_StarAnimation;

    public UnityEngine.GameObject m_StarAnimationFX;

	/// <summary>
	/// Alpha pair used for the icon, the frame and the level label: 1 gives the full look and 0.25
	/// the dimmed locked look.
	/// </summary>
	public float m_UnlockedAlpha = 1.0f;

	public float m_LockedAlpha = 0.25f;

	public ImageIgloo PowerLevelImage;

	/// <summary>
	/// Format string for the star sprite; GetStarSpriteName fills {0} from m_PowerColorName, so RED
	/// gives "UiStarRed_Ui".
	/// </summary>
	private string m_PowerSpriteName = "UiStar{0}_Ui";

	private Dictionary<EPowerColor, string> m_PowerColorName = new Dictionary<EPowerColor, string>();

    public List<ImageIgloo> PowerGridImage;

	public GameObject m_Star;

	/// <summary>
	/// Written by every SetIs* method; only SetIsSelected and SetIsCurrentlySelected read it, to
	/// skip repeated calls.
	/// </summary>
	public EPowerIconState m_CurrentState;

    /// <summary>
    /// Pooled effect spawned by SetIsCurrentlySelected and released by DisableSelectedFX; null
    /// means none is held.
    /// </summary>
    private PlayingFX mSelectedFX;

	private EPower m_Power;

	public EPower Power
	{
		get
		{
			return this.m_Power;
		}
		set
		{
			this.m_Power = value;
		}
	}

	/// <summary>
	/// Seconds a celebration or rescan effect stays before PoolScanFX pools it and raises
	/// OnUnlockSequenceFinished.
	/// </summary>
	private float WaitingTimeScanCelebrationFX = 3;

    private float WaitingTimeRescanStarFX = 3;
    
	/// <summary>
	/// Fills the color-to-name table that GetStarSpriteName depends on, so star sprites can only be
	/// built after Awake. A color missing here makes that lookup throw KeyNotFoundException.
	/// </summary>
	private void Awake()
	{
		m_PowerColorName.Add(EPowerColor.BLUE, "Blue");
		m_PowerColorName.Add(EPowerColor.GREEN, "Green");
		m_PowerColorName.Add(EPowerColor.RED, "Red");
		m_PowerColorName.Add(EPowerColor.WHITE, "White");
		m_PowerColorName.Add(EPowerColor.YELLOW, "Yellow");
	}

	/// <summary>
	/// Returns any held selected effect to the pool. It then releases the icon texture reference
	/// only when a sprite is set, so an icon that never received a power skips DeleteReference.
	/// </summary>
	protected override void OnDestroy()
	{
        DisableSelectedFX();
		if (SimpleImage.sprite != null)
		{
			SetPower(EPower.NONE);
		}
	}

	public void OnPowerClick()
	{
		if (OnPowerSelected != null)
		{
			OnPowerSelected(this.Power);
		}
	}

	/// <summary>
	/// Shows EquipFX, then after half a second turns off its fourth child. The state methods switch
	/// that particle object on before starting this, so the particles burst for 0.5 s while the
	/// rest of EquipFX stays visible.
	/// </summary>
	public IEnumerator ActivateEquipFX()
	{
        EquipFX.SetActive(true);
		yield return new WaitForSeconds(0.5f);
        UnityEngine.GameObject particlesFX = EquipFX.transform.GetChild(3).gameObject;
        particlesFX.SetActive(false);
	}
    
    /// <summary>
    /// Same pattern for SelectedFrameFX with its second child. It is started on this component,
    /// which Unity only allows while the object is active, hence the isActiveAndEnabled check in
    /// SetIsSelected.
    /// </summary>
    public IEnumerator ActivateSelectedFrameFX()
    {
        SelectedFrameFX.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        UnityEngine.GameObject particlesFX = SelectedFrameFX.transform.GetChild(1).gameObject;
        particlesFX.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// The effect is unparented before pooling so it no longer follows the Frame. Its scale is
    /// reset from the 500 applied in SetIsCurrentlySelected, so the pooled object comes back at
    /// unit scale. Clearing the field lets the next SetIsCurrentlySelected spawn a fresh one.
    /// </summary>
    public void DisableSelectedFX()
    {
        if (mSelectedFX != null)
        {
            mSelectedFX.transform.SetParent(null);
            MonoSingleton<FXManager>.Instance.AddToPool(mSelectedFX.gameObject, "UISpecific");
            mSelectedFX.transform.localScale = UnityEngine.Vector3.one;
            mSelectedFX = null;
        }
    }

	/// <summary>
	/// Repeated calls are ignored through the state check. Outside the selector it swaps to the
	/// selected frame sprite and plays SelectedFrameFX, or just shows it while the icon is
	/// inactive. Inside the selector it shows grid image 2, bursts EquipFX and dims the icon.
	/// Either way the button stays enabled but stops taking clicks.
	/// </summary>
	public void SetIsSelected()
	{
		if (this.m_CurrentState == EPowerIconState.SELECTED)
		{
			return;
		}
		this.m_CurrentState = EPowerIconState.SELECTED;
        if (!inSelector)
        {
            Frame.SpriteName = POWER_BASIC_SELECTED_BACKGROUND_SPRITENAME;
            Frame.Refresh();

            if (SelectedFrameFX != null)
            {
                if (isActiveAndEnabled)
                {
                    StartCoroutine(ActivateSelectedFrameFX());
                }
                else
                {
                    this.SelectedFrameFX.SetActive(true);
                }
            }
        }
        else
        {
            for(int i = 0 ; i < PowerGridImage.Count; i++)
            {
                if(i == POWER_SELECTED_INDEX)
                {
                    PowerGridImage[i].gameObject.SetActive(true);
                }
                else
                {
                    PowerGridImage[i].gameObject.SetActive(false);
                }
            }

            if (this.EquipFX != null)
            {
                if (isActiveAndEnabled)
                {
                    var particlesFX = this.EquipFX.transform.GetChild(3).gameObject;
                    particlesFX.SetActive(true);

                    // Runs on the CoroutineManager singleton rather than this component, so the
                    // particles are switched off after 0.5 s even while this icon is inactive.
                    MonoSingleton<CoroutineManager>.Instance.StartCoroutine(this.ActivateEquipFX());
                }
                else
                {
                    this.EquipFX.SetActive(true);
                    var particlesFX = this.EquipFX.transform.GetChild(3).gameObject;
                    particlesFX.SetActive(true);
                    MonoSingleton<CoroutineManager>.Instance.StartCoroutine(this.ActivateEquipFX());
                }
            }

            SetImageAlpha(m_LockedAlpha);
        }

        PowerButton.enabled = true;
		this.PowerButton.interactable = false;
	}

	public void SetIsCurrentlySelected()
	{		
        // Runs before the state check, so a repeat call still spawns the active effect when none
        // is held, for example after DisableSelectedFX.
        if (mSelectedFX == null)
        {
            mSelectedFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_POWER_ACTIVE, UnityEngine.Vector3.zero, UnityEngine.Vector3.zero, 0f, "UISpecific", -1f, false);
            this.mSelectedFX.transform.SetParent(Frame.transform);
            this.mSelectedFX.transform.localPosition = Vector3.zero;
            // Final placement is 100 units below the Frame center at scale 500; DisableSelectedFX
            // resets the scale.
            this.mSelectedFX.transform.localPosition = new UnityEngine.Vector3(0, -100, 0);
            this.mSelectedFX.transform.localScale = new UnityEngine.Vector3(500, 500, 500);
        }

        if (this.m_CurrentState == EPowerIconState.CURRENTLY_SELECTED)
		{
			return;
		}
		this.m_CurrentState = EPowerIconState.CURRENTLY_SELECTED;

        // Outside the selector the icon goes to full alpha. Inside it, the slot shows grid image 3
        // and stays dimmed like a selected slot. Unlike SetIsSelected, this leaves the button's
        // enabled and interactable flags untouched.
        if (!inSelector)
        {
            SetImageAlpha(m_UnlockedAlpha);
        }
        else
        {
            for (int i = 0; i < PowerGridImage.Count; i++)
            {
                if (i == POWER_CURRENTSELECTED_INDEX)
                {
                    PowerGridImage[i].gameObject.SetActive(true);
                }
                else
                {
                    PowerGridImage[i].gameObject.SetActive(false);
                }
            }
            SetImageAlpha(m_LockedAlpha);
        }

        if (this.EquipFX != null)
	    {
            if (isActiveAndEnabled)
            {
				var particlesFX = EquipFX.transform.GetChild(3).gameObject;
				particlesFX.SetActive(true);

				MonoSingleton<CoroutineManager>.Instance.StartCoroutine(this.ActivateEquipFX());
            }else
            {
                EquipFX.SetActive(true);
				var particlesFX = EquipFX.transform.GetChild(3).gameObject;
				particlesFX.SetActive(true);
				MonoSingleton<CoroutineManager>.Instance.StartCoroutine(this.ActivateEquipFX());
			}
        }
	}

	/// <summary>
	/// Always reapplies, with no state check. It drops the selected effect, makes the button
	/// clickable and hides the selection effect of the current mode. It then shows the normal frame
	/// or grid image 1 and restores full alpha on the icon, frame and level label.
	/// </summary>
	public void SetIsAvailable()
	{
		this.m_CurrentState = EPowerIconState.AVAILABLE;
		
        DisableSelectedFX();
        PowerButton.enabled = true;
		this.PowerButton.interactable = true;
        if (!inSelector)
        {
			if(SelectedFrameFX != null)
			{
				SelectedFrameFX.SetActive(false);
			}
            Frame.SpriteName = POWER_BASIC_NORMAL_BACKGROUND_SPRITENAME;
            Frame.Refresh();
        }
        else
        {
			if(EquipFX != null)
			{
				EquipFX.SetActive(false);
			}
			
            for (int i = 0; i < PowerGridImage.Count; i++)
            {
                if (i == 1)
                {
                    PowerGridImage[i].gameObject.SetActive(true);
                }
                else
                {
                    PowerGridImage[i].gameObject.SetActive(false);
                }
            }
        }

        SetImageAlpha(m_UnlockedAlpha);
        SetAlphaForEverythingExceptImage(m_UnlockedAlpha);
    }

	/// <summary>
	/// Passing true disables the button component entirely. Otherwise the button stays enabled:
	/// outside the selector it can no longer be clicked, and inside the selector its interactable
	/// flag is left as is. The icon is dimmed in every case.
	/// </summary>
	public void SetIsLocked(bool aIsFromTutorialButtonDisabler = false)
	{
		this.m_CurrentState = EPowerIconState.LOCKED;
		DisableSelectedFX();
        if(!inSelector)
        {
            Frame.SpriteName = POWER_BASIC_NORMAL_BACKGROUND_SPRITENAME;
            Frame.Refresh();
            PowerButton.interactable = false;
        }
        else
        {
            for (int i = 0; i < PowerGridImage.Count; i++)
            {
                if (i == 1)
                {
                    PowerGridImage[i].gameObject.SetActive(true);
                }
                else
                {
                    PowerGridImage[i].gameObject.SetActive(false);
                }
            }
        }

        PowerButton.enabled = !aIsFromTutorialButtonDisabler;

		SetImageAlpha(m_LockedAlpha);

        // The frame and level label are dimmed too only while the PowerSelectorMain tutorial step
        // runs alone. Otherwise they stay at full alpha and just the icon looks locked.
        if(MonoSingleton<TutorialManager>.Instance.IsSingleTutorialActive(ETutorialStep.PowerSelectorMain))
		{
			SetAlphaForEverythingExceptImage(m_LockedAlpha);
		}
		else
		{
			SetAlphaForEverythingExceptImage(m_UnlockedAlpha);
		}
	}

	/// <summary>
	/// Shows the empty frame or grid image 0, hides the icon image and blocks clicks; the frame
	/// alpha and the selected effect are left as they were.
	/// </summary>
	public void SetIsEmpty()
	{
		this.m_CurrentState = EPowerIconState.EMPTY;
        if(!inSelector)
        {
            Frame.SpriteName = POWER_EMPTY_SLOT;
            Frame.Refresh();
        }
        else
        {
            for (int i = 0; i < PowerGridImage.Count; i++)
            {
                if (i == POWER_EMPTY_INDEX)
                {
                    PowerGridImage[i].gameObject.SetActive(true);
                }
                else
                {
                    PowerGridImage[i].gameObject.SetActive(false);
                }
            }
        }

        this.PowerButton.interactable = false;

        SetImageActive(false);
    }

    /// <summary>
    /// Uses the normal frame outside the selector and no grid image inside it; the icon is shown
    /// and the button blocks clicks. Alpha is not changed here, unlike SetUnlocked below.
    /// </summary>
    public void SetIsUnlocked()
    {
        this.m_CurrentState = EPowerIconState.UNLOCKED;
        if (!inSelector)
        {
            Frame.SpriteName = POWER_BASIC_NORMAL_BACKGROUND_SPRITENAME;
            Frame.Refresh();
        }
        else
        {
            for (int i = 0; i < PowerGridImage.Count; i++)
            {
                PowerGridImage[i].gameObject.SetActive(false);
            }
        }

        this.PowerButton.interactable = false;

        SetImageActive(true);
    }

	/// <summary>
	/// For a real power, stores it, loads "Powers/Icons/" plus the power's name ID as the sprite,
	/// and resets the frame or shows grid image 1. It does not change m_CurrentState.
	/// </summary>
	public void SetPower(EPower aPower)
	{
		// NONE only releases the current texture reference and clears the sprite. Power stays as
		// it was.
		if (aPower == EPower.NONE && SimpleImage != null)
        {
			// Keyed by the loaded texture's name, as the counterpart of the AddTextureReference
			// call below.
			MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference("Powers/Icons/" + SimpleImage.mainTexture.name);
			SimpleImage.sprite = null;

			return;
        }
       
		this.Power = aPower;
		SetImageActive(true);
		SimpleImage.sprite = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddTextureReference("Powers/Icons/" + PowerUtil.GetPowerData(aPower).PowerNameID);

        if (!inSelector)
        {
            if (Frame != null)
            {
                Frame.SpriteName = POWER_BASIC_NORMAL_BACKGROUND_SPRITENAME;
                Frame.Refresh();
            }
        }
        else
        {
            for (int i = 0; i < PowerGridImage.Count; i++)
            {
                if (i == POWER_AVAILABLE_INDEX)
                {
                    PowerGridImage[i].gameObject.SetActive(true);
                }
                else
                {
                    PowerGridImage[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Hides the level first, so it stays hidden when the power has no progression entry or zero
    /// stars. With at least one star it shows the star in the power's color.
    /// </summary>
    public void DisplayPowerLevel()
    {
        HidePowerLevel();

        PowerProgression powerProgress = ProgressionManager.PowerProgressionManager.GetProgression(this.Power);
		if (powerProgress == null)
		{
			return;
		}
		
        if (powerProgress.StarCount > 0)
		{
            SetVisiblePowerColorImage(PowerUtil.GetPowerData(this.Power).PowerColor);
		}
    }

	public void SetVisiblePowerColorImage(EPowerColor aEPowerColor)
	{
        this.gameObject.SetActive(true);
        this.PowerLevelImage.gameObject.SetActive(true);

        PowerLevelImage.ChangeSprite(GetStarSpriteName(aEPowerColor));
        // Started on the CoroutineManager singleton, so the label still gets filled if this icon
        // is deactivated meanwhile.
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitLoading());
    }

	private string GetStarSpriteName(EPowerColor aEPowerColor)
	{
		return string.Format(m_PowerSpriteName, m_PowerColorName[aEPowerColor] );
	}

	/// <summary>
	/// Polls once per frame until a TextMeshProUGUI exists under PowerLevelImage, then writes the
	/// star count and applies the color's outline material. The loop keeps running for as long as
	/// no such label appears.
	/// </summary>
	private IEnumerator WaitLoading ()
    {
        TextMeshProUGUI textMeshProGui = null;

        while(textMeshProGui == null)
        {
            textMeshProGui = PowerLevelImage.GetComponentInChildren<TextMeshProUGUI>();
            yield return null;
        }

        textMeshProGui.text = ProgressionManager.PowerProgressionManager.GetProgression(this.Power).StarCount.ToString();

        ChangeLabelColorMaterial(PowerUtil.GetPowerData(this.Power).PowerColor, textMeshProGui);
    }

    private void ChangeLabelColorMaterial(EPowerColor aEPowerColor, TextMeshProUGUI aStarLabel)
    {
        // With no color data for this color, the label keeps its current material.
        PowerColorData powerColorData = EPowerColorMap.GetPowerColorData(aEPowerColor);
		
        if (powerColorData != null)
		{
            aStarLabel.fontMaterial = MonoSingleton<FontConfigManager>.Instance.GetLocalizedMaterial(powerColorData.m_TextOutlineMaterial);
		}
	}

	public void HidePowerLevel()
	{
		this.PowerLevelImage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Timeline: the icon appears dimmed at once, and at 0.5 s the scan celebration effect and
	/// sound start on the Frame. At 2.5 s the icon reaches full alpha, and at 3.5 s PoolScanFX
	/// pools the effect and raises OnUnlockSequenceFinished.
	/// </summary>
	public IEnumerator PlayUnlockAnimation()
	{
		SetImageActive(true);
		SetImageAlpha(m_LockedAlpha);

		yield return new WaitForSeconds(0.5f);

        var readyFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.SCAN_CELEBRATION, UnityEngine.Vector3.zero, UnityEngine.Vector3.zero, 0f, "UISpecific", -1f, false);

		MonoSingleton<AudioManager>.Instance.PlaySound("Scan_SFX", 1f, 0f, 0f);

        // Started on this component, so deactivating the icon before the wait ends stops it; the
        // effect is then not pooled and the event is not raised.
        StartCoroutine(PoolScanFX(WaitingTimeScanCelebrationFX, readyFX));

        readyFX.transform.parent = Frame.transform;
		readyFX.transform.localPosition = Vector3.zero;
		readyFX.transform.localScale = Vector3.one;

        readyFX.gameObject.GetComponentInChildren<ScanCelebrationTextureParticleDisplay>().Init(PowerUtil.GetPowerData(this.Power));

        yield return new WaitForSeconds(2f);

		SetImageAlpha(m_UnlockedAlpha);
	}

    /// <summary>
    /// Shared by the unlock and rescan animations, each passing its own delay.
    /// </summary>
    private IEnumerator PoolScanFX(float aWaitingTime, PlayingFX aFX)
    {
        yield return new WaitForSeconds(aWaitingTime);

        MonoSingleton<FXManager>.Instance.AddToPool(aFX.gameObject, "UISpecific");

		if (this.OnUnlockSequenceFinished != null)
		{
			this.OnUnlockSequenceFinished(this);
		}
	}
    
    /// <summary>
    /// Spawns the rescan effect on m_Star and schedules its pooling after WaitingTimeRescanStarFX
    /// (3 s). At 0.6 s it refreshes the level display, then plays the star tween and its effect for
    /// one second when both are assigned.
    /// </summary>
    public IEnumerator PlayRescanAnimation()
    {
        var readyFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.RESCAN_STAR, UnityEngine.Vector3.zero, UnityEngine.Vector3.zero, 0f, "UISpecific", -1f, false);
        readyFX.gameObject.GetComponentInChildren<RescanStarEffect> ().Activate_OnIcon ();
		MonoSingleton<AudioManager>.Instance.PlaySound("Rescan_Star_SFX", 1f, 0f, 0f);

		StartCoroutine(PoolScanFX(WaitingTimeRescanStarFX, readyFX));

        readyFX.transform.parent = m_Star.transform;
        readyFX.transform.localPosition = Vector3.zero;
        readyFX.transform.localScale = Vector3.one;
        
		yield return new WaitForSeconds(0.6f);

		DisplayPowerLevel();

		// Unity's object test is false for unassigned or destroyed objects, so either missing
		// piece skips the tween.
		if (m_StarAnimationFX && m_StarAnimation)
		{
			m_StarAnimation.enabled = true;
			m_StarAnimationFX.SetActive(true);
			
            yield return new WaitForSeconds(1.0f);
			
            m_StarAnimation.enabled = false;
            m_StarAnimationFX.SetActive(false);
        }
		
		yield return null;
    }

    /// <summary>
    /// Unlike SetIsUnlocked and SetIsLocked, these two only change frame and icon alpha; state,
    /// sprites and button are untouched.
    /// </summary>
    public void SetUnlocked()
    {
        this.SetFrameAlpha(m_UnlockedAlpha);
        SetImageAlpha(m_UnlockedAlpha);
    }

    public void SetLocked()
    {
        this.SetFrameAlpha(m_LockedAlpha);
        SetImageAlpha(m_LockedAlpha);
    }

    private void SetImageAlpha(float aAlpha)
    {
        if (SimpleImage != null)
        {
            SimpleImage.color = new Color(SimpleImage.color.r, SimpleImage.color.g, SimpleImage.color.b, aAlpha);
        }
    }

    public void SetFrameAlpha(float aAlpha)
    {
        if (Frame != null)
        {
            Frame.color = new Color(Frame.color.r, Frame.color.g, Frame.color.b, aAlpha);
        }
    }

    /// <summary>
    /// Fades the level background and, when present, its text label.
    /// </summary>
    public void SetPowerLevelLabelAlpha(float aAlpha)
    {
        if (PowerLevelImage != null)
        {
            PowerLevelImage.color = new Color(PowerLevelImage.color.r, PowerLevelImage.color.g, PowerLevelImage.color.b, aAlpha);
            var label = PowerLevelImage.GetComponentInChildren<TextMeshProUGUI>();
            if (label != null)
            {
                label.color = new Color(label.color.r, label.color.g, label.color.b, aAlpha);
            }
        }
    }

    /// <summary>
    /// Covers the frame and the level label; the icon itself is set separately by SetImageAlpha.
    /// </summary>
    public void SetAlphaForEverythingExceptImage(float aAlpha)
    {
        SetFrameAlpha(aAlpha);
        SetPowerLevelLabelAlpha(aAlpha);
    }

    private void SetImageActive(bool aValue)
    {
        SimpleImage.gameObject.SetActive(aValue);
    }


    /// <summary>
    /// Only while a tutorial is active, adds a TutorialStepButton for the unlock-power step, bound
    /// to the first camera of the power collection screen. Each call adds another component.
    /// </summary>
    public void SetupTutorialPowerIcon()
    {
        if (MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
		{
			var tutorialStepButton = PowerButton.gameObject.AddComponent<TutorialStepButton>();

			tutorialStepButton.TutorialStep = ETutorialStep.PowerCollectionUnlockPower;
			tutorialStepButton.UICamera = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen).m_ScreenCameras[0];
		}
    }
}
