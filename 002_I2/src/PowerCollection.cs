/*
 * Power collection screen that wires itself to a PowerGrid. Once the grid reports it has loaded,
 * the screen either picks the initial power from equipped powers or the inventory, or plays the
 * scan sequence for a power just unlocked. Grid selection events update the info panel for
 * unlocked powers, and the grid's lock and unlock events toggle the back button. It also runs a
 * category dropdown, which marks one choice and dims the other icon families, and a toggle that
 * plays the info panel animation forward or backward. Back is refused while loading, during video
 * playback, and at one tutorial step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PowerCollection : UIScreen
{
    #region PublicMembers
    public ButtonIgloo m_QuestButton;
    public PowerGrid PowerGrid;
    public PowerInfoPanel PowerInfoPanel;
    public ButtonIgloo BackButton;
    public Animation CollectionToggleInfoPanelAnimation;

    public ButtonIgloo DropDownButton;

    public List<ButtonIgloo> m_DropDownListChoices;
    public List<ImageIgloo> m_DropDownListCurrentChoices;
    public List<GameObject> DropDownChoicesNbPower;
    public List<GameObject> m_DropDownListCurrentChoicesNbPower;
    public List<GameObject> m_DropDownListChoicesCheckBox;

    public ImageIgloo m_IconArrow;
    public ImageIgloo m_IconArrowDown;
    #endregion

    #region ProctectedMembers
    protected EPower mSelectedPower;
    #endregion

    #region PrivateMembers
    /// <summary>
    /// Tracks the info panel toggle. It starts closed, so the first click opens the panel.
    /// </summary>
    private bool mIsPowerDescriptionClose = true;
    #endregion

    private const int TUTORIAL_STEP_TO_IGNORE = 3;

    public EPower SelectedPower
    {
        get
        {
            return mSelectedPower;
        }

        set
        {
            mSelectedPower = value;
        }
    }

    #region UnityEngineFunction
    protected virtual void Start()
    {
        // m_PowerCount is given the number of released powers before the grid finishes loading.
        PowerInfoPanel.m_PowerCount = PowerUtil.GetAllReleasedPower().Count;
        PowerGrid.OnPowerGridFinishedLoading += OnPowerGridFinishedLoading;
        PowerGrid.OnPowerSelected += OnPowerSelected;
        PowerGrid.LockAllNavigation += OnLockAllNavigation;
        PowerGrid.UnlockAllNavigation += OnUnlockAllNavigation;
    }
    #endregion

    #region PublicMethod
    #region Startup Init

    public void OnPowerGridFinishedLoading()
    {
        // One-shot handler that removes itself, so a later load signal does not run the setup
        // again.
        PowerGrid.OnPowerGridFinishedLoading -= OnPowerGridFinishedLoading;
        // Runs while PowerUnlocked is still set, so SetupInitialPower skips the inventory pick
        // when a scanned power is waiting.
        SetupInitialPower();
        UnityScreenManagerGame.Instance.HideTransition();

        if (PowerSelectorManager.PowerUnlocked != null)
        {
            if (m_QuestButton != null)
            {
                // The quest button stays disabled until the scan sequence ends.
                m_QuestButton.interactable = false;
            }

            bool lIsRescan = false;
            PowerProgression lPowerProgression = ProgressionManager.PowerProgressionManager.GetProgression(PowerSelectorManager.PowerUnlocked.PowerID);
            // A power with at least one star already recorded counts as a rescan. No progression,
            // or zero stars, means a first unlock.
            if (lPowerProgression != null && lPowerProgression.StarCount > 0)
            {
                lIsRescan = true;
            }

            StartCoroutine(ScannedPowerSequence(PowerSelectorManager.PowerUnlocked, lIsRescan));
            // Cleared only after StartCoroutine returns, because the coroutine's first step runs
            // immediately and reads PowerSelectorManager.PowerUnlocked to start the grid sequence.
            PowerSelectorManager.PowerUnlocked = null;

            return;
        }
    }

    private IEnumerator ScannedPowerSequence(PowerData aPowerData, bool aIsRescan)
    {
        yield return StartCoroutine(PowerGrid.ScannedPowerSequence(PowerSelectorManager.PowerUnlocked, aIsRescan));

        if (m_QuestButton != null)
        {
            m_QuestButton.interactable = true;
        }
    }
    #endregion
    public virtual void OnClickBack()
    {
        // Closing needs the back button to be interactable, no loading screen on the screen stack,
        // and no video playing.
        bool lCanCloseScreen = BackButton.interactable && !ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying;

        // At the tutorial step for this back button, the handler detaches itself and returns
        // without closing the screen.
        if (TutorialManager.Instance.IsTutorialActive && TutorialManager.Instance.GetCurrentSubStep() == ETutorialStep.PowerCollectionBackButton && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
        {
            InputManager.Instance.OnBackButtonPressed -= OnClickBack;
            return;
        }

        if (lCanCloseScreen)
        {
            //Remove back button event
            InputManager.Instance.OnBackButtonPressed -= OnClickBack;
            UnloadCurrentScreen();

            UnityScreenManagerGame.Instance.GoToPreviousScene(true);
        }
    }

    /// <summary>
    /// Empty hook that subclasses override. It runs before the previous scene is loaded.
    /// </summary>
    protected virtual void UnloadCurrentScreen()
    {

    }

    #region POWER_INFOS_PANELS
    public void OnClickPowerDescription()
    {
        if (mIsPowerDescriptionClose)
        {
            mIsPowerDescriptionClose = false;
            OpenPowerDescription();
        }
        else
        {
            mIsPowerDescriptionClose = true;
            QuitPowerDescription();
        }
    }

    private void OpenPowerDescription()
    {
        // Plays forward at normal speed.
        CollectionToggleInfoPanelAnimation["CollectionToggleInfoPanel"].speed = 1f;
        CollectionToggleInfoPanelAnimation.Play();
    }

    private void QuitPowerDescription()
    {
        CollectionToggleInfoPanelAnimation.Play();
        // The time is set after Play, so the reversed clip (speed -1) runs from its end back to
        // its start.
        CollectionToggleInfoPanelAnimation["CollectionToggleInfoPanel"].time = CollectionToggleInfoPanelAnimation["CollectionToggleInfoPanel"].length;
        CollectionToggleInfoPanelAnimation["CollectionToggleInfoPanel"].speed = -1f;
    }
    #endregion

    #endregion

    #region ProtectedMethods
    #region StatupInit
    protected virtual void SetupInitialPower()
    {
        // If there is a power available scanned, don't check inventory
        if (PowerSelectorManager.PowerUnlocked == null)
        {
            // Uses the first equipped slot that holds a power; slots holding NONE are skipped.
            var lPowers = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();

            foreach (var lPower in lPowers)
            {
                if (lPower != EPower.NONE)
                {
                    mSelectedPower = lPower;
                    break;
                }
            }
            // If no equipped power was found, falls back to the inventory's next available power.
            if (mSelectedPower == EPower.NONE)
            {
                mSelectedPower = MonoSingleton<InventoryManager>.Instance.GetNextAvailablePower();
            }

            // The grid and the info panel receive the same selection, with -1 as the panel's
            // default index.
            PowerGrid.SetPowerSelected(mSelectedPower);

            PowerInfoPanel.SetPower(mSelectedPower, -1);
        }
    }
    #endregion

    protected override void OnDestroy()
    {
        InputManager.Instance.OnBackButtonPressed -= OnClickBack;
        PowerGrid.OnPowerSelected -= OnPowerSelected;
        PowerGrid.LockAllNavigation -= OnLockAllNavigation;
        PowerGrid.UnlockAllNavigation -= OnUnlockAllNavigation;
        // Grid cleanup runs here, and OnPowerGridFinishedLoading has already detached itself after
        // firing.
        PowerGrid.Destroy();

        if (MonoSingleton<SpriteResourcesManager>.IsInstantiated)
        {
            // The shared sprite resource manager is destroyed along with this screen when it
            // exists.
            Destroy(MonoSingleton<SpriteResourcesManager>.Instance);
        }

        base.OnDestroy();
    }

    protected virtual void OnPowerSelected(EPower aPower)
    {
        // Locked powers are ignored, leaving the current selection and panel unchanged.
        if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(aPower))
        {
            mSelectedPower = aPower;
            PowerInfoPanel.SetPower(aPower, -1);
        }
    }

    protected virtual void OnLockAllNavigation()
    {
        BackButton.interactable = false;
    }

    protected virtual void OnUnlockAllNavigation()
    {
        BackButton.interactable = true;
    }

    public virtual void OnPowerCategoryPressed(int aIndex)
    {
        // Only the pressed index gets its checkbox's first child and its current-choice image
        // shown. The checkbox list is indexed with the current-choices count.
        for (int i = 0; i < m_DropDownListCurrentChoices.Count; ++i)
        {

            if (i == aIndex)
            {
                m_DropDownListChoicesCheckBox[i].transform.GetChild(0).gameObject.SetActive(true);
                m_DropDownListCurrentChoices[i].gameObject.SetActive(true);
            }
            else
            {
                m_DropDownListChoicesCheckBox[i].transform.GetChild(0).gameObject.SetActive(false);
                m_DropDownListCurrentChoices[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < PowerGrid.IconFamilyColors.Count; ++i)
        {
            var lIconFamilyCanvasGroup = PowerGrid.IconFamilyColors[i].GetComponent<CanvasGroup>();
            // Index 0 means all categories; otherwise category aIndex maps to icon family aIndex -
            // 1. For example, aIndex 2 keeps family 1 at full alpha and dims the rest to 0.2.
            if (i == aIndex - 1 || aIndex == 0)
            {
                if (lIconFamilyCanvasGroup != null)
                {
                    lIconFamilyCanvasGroup.alpha = 1;
                }
            }
            else
            {
                if (lIconFamilyCanvasGroup != null)
                {
                    lIconFamilyCanvasGroup.alpha = 0.2f;
                }
            }
        }
    }

    public void OnDropDownPressed()
    {
        // The visible arrow shows that the list is closed. Opening shows the down arrow and the
        // choice buttons, and dims the current-choice icons to 0.4.
        if (m_IconArrow.IsActive())
        {
            m_IconArrowDown.gameObject.SetActive(true);
            m_IconArrow.gameObject.SetActive(false);
            DropDownButton.GetComponent<ImageIgloo>().ChangeSprite(DropDownButton.m_PressedSpriteName);

            for (int i = 0; i < m_DropDownListChoices.Count; ++i)
            {
                m_DropDownListChoices[i].gameObject.SetActive(true);
                for (int j = 0; j < m_DropDownListCurrentChoices[i].transform.childCount ; ++j)
                {
                    m_DropDownListCurrentChoices[i].transform.GetChild(j).GetComponent<CanvasRenderer>().SetAlpha(0.4f);
                }
            }
        }
        else
        {
            m_IconArrowDown.gameObject.SetActive(false);
            m_IconArrow.gameObject.SetActive(true);

            for (int i = 0; i < m_DropDownListChoices.Count; ++i)
            {
                m_DropDownListChoices[i].gameObject.SetActive(false);
                for (int j = 0; j < m_DropDownListCurrentChoices[i].transform.childCount; ++j)
                {
                    m_DropDownListCurrentChoices[i].transform.GetChild(j).GetComponent<CanvasRenderer>().SetAlpha(1f);
                }
            }
            // Closing restores full alpha and switches the button to its highlight sprite.
            DropDownButton.GetComponent<ImageIgloo>().ChangeSprite(DropDownButton.m_HighlightSpriteName);
        }
    }
    #endregion
}
