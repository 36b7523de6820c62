/*
 * Shows released powers in a horizontally scrolling grid of five color rows, where column i holds
 * the i-th power of each row, and runs the unlock and rescan animations for a newly scanned power.
 * InitPowers fills per-color lists of power ids, and FillScrollWithData turns them into
 * PowerColumnData entries in the virtual scroll list plus one trailing empty column. Each power's
 * ScrollPowerData holds its locked and selected flags, so the flags survive while a column has no
 * on-screen PowerColumn; the PowerIcon is updated as well whenever one exists. The events let the
 * owning screen react to load completion and selection, and lock or unlock its navigation around
 * the unlock sequence. PowerInfoPanel shows name, description, type, collection number and star
 * count for one power.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AllalorTools;
using I2.Loc;
using DG.Tweening;
using FrimaEngine;
using TMPro;

public class PowerGrid : MonoBehaviour
{
    #region Protected Attributes
    public TMPro.TextMeshProUGUI BluePowerCount;
    public TMPro.TextMeshProUGUI RedPowerCount;
    public TMPro.TextMeshProUGUI WhitePowerCount;
    public TMPro.TextMeshProUGUI GreenPowerCount;
    public TMPro.TextMeshProUGUI YellowPowerCount;
    protected const int POWER_WIDTH = 185;
    /// <summary>
    /// One row RectTransform and level-count label per color, filled in Awake for the five colors
    /// used by the grid.
    /// </summary>
    protected Dictionary<EPowerColor, PowerGridUI> mRowByColor = new Dictionary<EPowerColor, PowerGridUI>();
    /// <summary>
    /// Ordered power ids per color row, which every method here reads; a power's position in its
    /// row list is its column index in the scroll list.
    /// </summary>
    protected Dictionary<EPowerColor, List<EPower>> mPowerIdsByColor = new Dictionary<EPowerColor, List<EPower>>();
    /// <summary>
    /// Column data for the real columns only, in scroll-list order; the trailing empty column is
    /// not stored here, so index i here matches scroll item i.
    /// </summary>
    protected List<PowerColumnData> m_ColumnDataById = new List<PowerColumnData>();
    /// <summary>
    /// Per-power state shared by every column that shows the power; DisplayPowers does not clear
    /// it, so rebuilding the grid reuses the existing entries.
    /// </summary>
    protected Dictionary<EPower, ScrollPowerData> m_ScrollPowerDataById = new Dictionary<EPower, ScrollPowerData>();
    protected EPower mPowerSelected;
    protected Vector3 mInitialScrollViewPosRight;
    protected float mScrollContainerWidth;
    #endregion

    #region SerializeField Attributes
    public RectTransform m_BluePowerRow;
    public RectTransform m_RedPowerRow;
    public RectTransform m_WhitePowerRow;
    public RectTransform m_GreenPowerRow;
    public RectTransform m_YellowPowerRow;
    public RData m_PowerColumnRData;
    public VirtualScrollList m_ScrollList;
    #endregion

    private const int MIN_POWER_SLOT = 9;
    private const float NB_POW_BY_COL = 5.0f;

    /// <summary>
    /// Sound banks loaded by LoadPowerVO, kept so Destroy can unload exactly those.
    /// </summary>
    private List<RData> mPowerSoundBankToUnload = new List<RData>();

    private int m_IndexToBeScrolled = 0;

    private const int INDEX_MINIMUM_SCROLL_WITH_RATIO = 4;
    private const float SCROLLLISTMAXOFFSET = 0.04f;

    public List<GameObject> IconFamilyColors;

    public PowerInfoPanel m_powerInfoPanel;

    public event System.Action OnPowerGridFinishedLoading;

    public event System.Action<EPower> OnPowerSelected;

    public event System.Action ForceOpenPanel;

    public event System.Action LockAllNavigation;

    public event System.Action UnlockAllNavigation;
    
    /// <summary>
    /// Creates the five row lists before Start, because InitPowers, SetupColumn and GetLongestRow
    /// index these dictionaries directly and would throw on a missing color.
    /// </summary>
    private void Awake()
    {
        mRowByColor[EPowerColor.BLUE] = new PowerGridUI() { Row = m_BluePowerRow, Count = BluePowerCount };
        mRowByColor[EPowerColor.WHITE] = new PowerGridUI() { Row = m_WhitePowerRow, Count = WhitePowerCount };
        mRowByColor[EPowerColor.RED] = new PowerGridUI() { Row = m_RedPowerRow, Count = RedPowerCount };
        mRowByColor[EPowerColor.YELLOW] = new PowerGridUI() { Row = m_YellowPowerRow, Count = YellowPowerCount };
        mRowByColor[EPowerColor.GREEN] = new PowerGridUI() { Row = m_GreenPowerRow, Count = GreenPowerCount };

        mPowerIdsByColor[EPowerColor.BLUE] = new List<EPower>();
        mPowerIdsByColor[EPowerColor.WHITE] = new List<EPower>();
        mPowerIdsByColor[EPowerColor.RED] = new List<EPower>();
        mPowerIdsByColor[EPowerColor.YELLOW] = new List<EPower>();
        mPowerIdsByColor[EPowerColor.GREEN] = new List<EPower>();
    }


    /// <summary>
    /// Records the selection, flags its data and icon, then scrolls so its column is in view.
    /// </summary>
    public void SetPowerSelected(EPower aPower)
    {
        mPowerSelected = aPower;
        SetScrollIconSelected(mPowerSelected);
        ScrollToPower(mPowerSelected);
    }

    protected virtual void Start()
    {
        StartCoroutine(LoadPowers());
    }

    /// <summary>
    /// Builds the grid from every released power. The scroll data is cleared between InitPowers and
    /// FillScrollWithData, so every ScrollPowerData is new. The load event fires only after two
    /// end-of-frame waits, giving the scroll list time to create its column views.
    /// </summary>
    protected virtual IEnumerator LoadPowers()
    {

        InitPowers(PowerUtil.GetAllReleasedPower(), EPowerColor.NONE);
        m_ScrollPowerDataById.Clear();
        FillScrollWithData();

        foreach(KeyValuePair<EPowerColor, PowerGridUI> countByColor in mRowByColor)
        {
            // Each row's count label shows the character's level for that power family.
            mRowByColor[countByColor.Key].Count.text = MonoSingleton<CharacterLevelManager>.Instance.GetPowerFamilyLevelsByColor(countByColor.Key).ToString();
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if(OnPowerGridFinishedLoading != null)
        {
            OnPowerGridFinishedLoading();
        }

    }

    /// <summary>
    /// Unloads every sound bank this grid loaded and detaches any UnLockScrollList handlers still
    /// on visible icons.
    /// </summary>
    public void Destroy()
    {
        for(int i = 0; i < mPowerSoundBankToUnload.Count; ++i)
        {
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(mPowerSoundBankToUnload[i]);
        }

        RemoveUnlockSequenceFinishedEvent();
        mPowerSoundBankToUnload.Clear();

    }

    /// <summary>
    /// Ignores clicks on locked powers. For an unlocked one, plays its callout, returns the
    /// previous selection to its plain state, and marks and reports the new selection.
    /// </summary>
    public virtual void OnClickPower(EPower aPowerClicked)
    {
        if(MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(aPowerClicked))
        {
            MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSoundASynch(aPowerClicked);

            if(mPowerSelected != EPower.NONE)
            {
                SetupPowerIconState(mPowerSelected);
            }

            if((
                MonoSingleton<TutorialManager>.Instance.IsTutorialActive &&
                MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() == ETutorialStep.PowerCollectionDialog)
                ||
                (MonoSingleton<TutorialManager>.Instance.IsTutorialActive && 
                MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() == ETutorialStep.PowerCollectionUnlockPower)
                )
            {
                // During the two power-collection tutorial substeps, WaitForUnlockedFinish leaves
                // dragging off and the icons locked; clicking one of these three powers restores
                // both.
                if(aPowerClicked == TutorialManager.INITIAL_POWER ||
                    aPowerClicked == EPower.RUSHING_STRIKE ||
                    aPowerClicked == EPower.POISON_BURST)
                {
                    m_ScrollList.GetListComponent<IDragBehaviour>().Enabled = true;
                    UnlockAllPowerIcon();
                }
            }
                
            mPowerSelected = aPowerClicked;
            SetScrollIconSelected(aPowerClicked);

            if(OnPowerSelected != null)
            {
                OnPowerSelected(aPowerClicked);
            }
        }
    }

    /// <summary>
    /// Sets both selected flags on the stored data first, so the state also applies once the
    /// column's view is created; the visible icon, if any, is updated directly.
    /// </summary>
    private void SetScrollIconSelected(EPower aPowerId)
    {
        ScrollPowerData scrollPowerData;
        if(m_ScrollPowerDataById.TryGetValue(aPowerId, out scrollPowerData) && scrollPowerData != null)
        {
            scrollPowerData.m_IsSelected = true;
            scrollPowerData.m_IsCurrentlySelected = true;
        }

        PowerIcon powerIcon = GetPowerIconById(aPowerId);
        if(powerIcon != null)
        {
            powerIcon.SetIsSelected();
            powerIcon.SetIsCurrentlySelected();
        }
    }

    /// <summary>
    /// Returns the scroll item for the column holding the power, or null when the power is in no
    /// row.
    /// </summary>
    protected IVirtualScrollItemMetaData GetPowerDataById(EPower aPowerId)
    {
        int columnIndex = GetPowerColumnIndex(aPowerId);

        if(columnIndex != -1)
        {
            return m_ScrollList.GetItemAt(columnIndex);
        }

        return null;
    }

    /// <summary>
    /// Returns null when the power has no column or when that column has no PowerColumn view
    /// attached.
    /// </summary>
    protected PowerIcon GetPowerIconById(EPower aPowerId)
    {
        IVirtualScrollItemMetaData powerData = GetPowerDataById(aPowerId);

        if(powerData != null && powerData.Target != null)
        {
            PowerColumn column = powerData.Target as PowerColumn;
            return column.GetPowerIcon(aPowerId);
        }

        return null;
    }

    /// <summary>
    /// Resets a power's data and icon from its unlocked state. The scroll data lookup uses the
    /// indexer, so the power must already have an entry from SetupColumn.
    /// </summary>
    protected virtual void SetupPowerIconState(EPower aPower)
    {
        PowerIcon powerIcon = GetPowerIconById(aPower);

        PowerProgressionManager powerManager = ProgressionManager.PowerProgressionManager;

        if(!powerManager.IsPowerUnlocked(aPower))
        {
            m_ScrollPowerDataById[aPower].m_IsLocked = true;

            if(powerIcon != null)
            {
                powerIcon.SetIsLocked(false);
            }
        }
        else
        {
            m_ScrollPowerDataById[aPower].SetIsAvailable();

            if(powerIcon != null)
            {
                powerIcon.SetIsAvailable();
            }
        }
    }

    /// <summary>
    /// Indices below 4 scroll to the start and indices past the longest row minus 4 scroll to the
    /// end; anything else scrolls to a ratio that is nudged by up to 0.04 toward the middle.
    /// Example with a longest row of 30: index 10 gives 10/30 = 0.333, relativeMiddle 0.167, offset
    /// 0.04 * 0.333 = 0.013, final 0.347.
    /// </summary>
    private void ScrollToPower(EPower aPower)
    {
        int index = GetPowerColumnIndex(aPower);

        if(index < INDEX_MINIMUM_SCROLL_WITH_RATIO)
        {
            m_ScrollList.GetListComponent<IScrollBehaviour>().ScrollTo(VirtualScrollListEnum.EScrollTo.Begin);
            return;
        }
        else
        {
            int longestRowIndex = GetLongestRow();
            int maxIndexPossibleFirstColumn = longestRowIndex - INDEX_MINIMUM_SCROLL_WITH_RATIO;

            if(index > maxIndexPossibleFirstColumn)
            {
                m_ScrollList.GetListComponent<IScrollBehaviour>().ScrollTo(VirtualScrollListEnum.EScrollTo.End);
            }
            else
            {
                float percentAmountToScroll = (float)index / (float)longestRowIndex;
                float relativeMiddle = 0.5f - percentAmountToScroll;
                // The offset is +0.04 at the start, 0 at the halfway point and -0.04 at the end,
                // pulling the scroll ratio slightly toward the center.
                float offsetToApply = SCROLLLISTMAXOFFSET * (relativeMiddle / 0.5f);

                percentAmountToScroll += offsetToApply;
                m_ScrollList.GetListComponent<IScrollBehaviour>().ScrollToPercent(percentAmountToScroll);
            }
        }
    }

    /// <summary>
    /// Plays the reveal for a scanned power. It polls each frame, scrolling toward the power, until
    /// its icon exists, because the icon is reachable only once its column's view is in place. It
    /// then unlocks the icon, runs the unlock or rescan animation, and marks it selected unless the
    /// tutorial is on its unlock-power substep.
    /// </summary>
    public IEnumerator ScannedPowerSequence(PowerData aPowerData, bool aIsRescan)
    {
        PowerIcon scannedPower = GetPowerIconById(aPowerData.PowerID);

        while(scannedPower == null)
        {
            yield return null;
            scannedPower = GetPowerIconById(aPowerData.PowerID);
            ScrollToPower(aPowerData.PowerID);

            Debug.LogWarning("Scanned power is not visible yet!");
        }

        if(aIsRescan)
        {
            int curFamilyLevel = MonoSingleton<CharacterLevelManager>.Instance.GetPowerFamilyLevelsByColor(aPowerData.PowerColor);
            // On a rescan the label first shows the family level minus one;
            // RescanFamilyIconSequence then raises it to the current level, so the increase is
            // visible.
            mRowByColor[aPowerData.PowerColor].Count.text = (curFamilyLevel - 1).ToString();
        }

        m_ScrollPowerDataById[scannedPower.Power].m_IsLocked = false;
        scannedPower.SetIsUnlocked();
        scannedPower.SetupTutorialPowerIcon();

        yield return StartCoroutine(WaitForUnlockedFinish(scannedPower, aIsRescan));

        if(aIsRescan)
        {
            yield return StartCoroutine(RescanFamilyIconSequence(aPowerData));
        }
        else
        {
            yield return null;
        }

        if(!MonoSingleton<TutorialManager>.Instance.IsTutorialActive ||
            MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() != ETutorialStep.PowerCollectionUnlockPower)
        {
            SetScrollIconSelected(aPowerData.PowerID);
        }
    }

    /// <summary>
    /// Plays the rescan star effect parented to the family count label. After 0.6 s it writes the
    /// current family level to the label and returns the effect to the "UISpecific" pool.
    /// </summary>
    private IEnumerator RescanFamilyIconSequence(PowerData aPowerData)
    {
        PlayingFX readyFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.RESCAN_STAR, Vector3.zero, Vector3.zero, 3.0f, "UISpecific");

        readyFX.gameObject.GetComponentInChildren<RescanStarEffect>().Activate_OnFamilyIcon();
        MonoSingleton<AudioManager>.Instance.PlaySound("Rescan_Star_SFX", 1.0f, 0.0f, 0.0f);

        readyFX.transform.parent = mRowByColor[aPowerData.PowerColor].Count.transform;
        readyFX.transform.localPosition = Vector3.zero;
        readyFX.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(0.6f);

        int curFamilyLevel = MonoSingleton<CharacterLevelManager>.Instance.GetPowerFamilyLevelsByColor(aPowerData.PowerColor);
        mRowByColor[aPowerData.PowerColor].Count.text = curFamilyLevel.ToString();

        MonoSingleton<FXManager>.Instance.AddToPool(readyFX.gameObject, "UISpecific");
    }


    public void DisplayAllPowers(List<PowerData> aPowerList)
    {
        DisplayPowers(aPowerList, EPowerColor.NONE);
    }

    /// <summary>
    /// Clears the rows first because InitPowers only appends to them. After the rebuild it
    /// reapplies the current selection to the new column data.
    /// </summary>
    private void DisplayPowers(List<PowerData> aPowerList, EPowerColor aColor)
    {
        ClearAllColor();
        InitPowers(aPowerList, aColor);
        FillScrollWithData();
        SetScrollIconSelected(mPowerSelected);
    }

    /// <summary>
    /// Applies locked or available state to every power placed in a row. FillScrollWithData calls
    /// it last, after all ScrollPowerData entries exist.
    /// </summary>
    protected virtual void SetupAllPowersStates()
    {
        foreach(KeyValuePair<EPowerColor, List<EPower>> powerIdsByColor in mPowerIdsByColor)
        {
            foreach(EPower powerId in powerIdsByColor.Value)
            {
                SetupPowerIconState(powerId);
            }
        }
    }

    /// <summary>
    /// Appends the powers that pass the filter to the row lists. With aColor NONE, each power goes
    /// to its own color's row. Otherwise the powers are spread across the five rows by their
    /// position in the list: 0 blue, 1 green, 2 red, 3 white, 4 yellow, then 5 blue again. The
    /// position counts skipped entries too, so an entry that is filtered out leaves a gap in that
    /// cycle.
    /// </summary>
    public void InitPowers(List<PowerData> aPowerList, EPowerColor aColor)
    {
        for(int i = 0; i < aPowerList.Count; ++i)
        {
            PowerData powerData = aPowerList[i];

            // Only non-bonus, colored, released powers are placed; anything else is logged.
            if( !(powerData is BonusPowerData) && 
                (powerData.PowerColor != EPowerColor.NONE) &&
                PowerUtil.IsPowerReleased(powerData.PowerID))
            {
                if(NeedToSkipPower(powerData.PowerID))
                {
                    continue;
                }

                if(aColor == EPowerColor.NONE)
                {
                    mPowerIdsByColor[powerData.PowerColor].Add(powerData.PowerID);
                }
                else
                {
                    int rowIndex = i % 5;

                    if(rowIndex == 4)
                    {
                        mPowerIdsByColor[EPowerColor.YELLOW].Add(powerData.PowerID);
                    }
                    else if(rowIndex == 3)
                    {
                        mPowerIdsByColor[EPowerColor.WHITE].Add(powerData.PowerID);
                    }
                    else if(rowIndex == 2)
                    {
                        mPowerIdsByColor[EPowerColor.RED].Add(powerData.PowerID);
                    }
                    else if(rowIndex == 1)
                    {
                        mPowerIdsByColor[EPowerColor.GREEN].Add(powerData.PowerID);
                    }
                    else if(rowIndex == 0)
                    {
                        mPowerIdsByColor[EPowerColor.BLUE].Add(powerData.PowerID);
                    }

                }
            }
            else
            {
                Debug.Log("ELSE: " + powerData.name + " " + powerData.PowerColor + " " + PowerUtil.IsPowerReleased(powerData.PowerID));
            }
        }
    }

    /// <summary>
    /// Rebuilds the scroll list from the row lists. It empties the list, then adds one column per
    /// index up to the longest row and one extra empty column at the end. Each column takes the
    /// i-th power of every row, or null where a row is shorter. With rows of 3, 5, 1, 0 and 2
    /// powers this gives 5 filled columns and 1 empty one.
    /// </summary>
    private void FillScrollWithData()
    {
        m_ColumnDataById.Clear();

        while(m_ScrollList.Count > 0)
        {
            m_ScrollList.RemoveItemAt(0);
        }

        int rowLength = GetLongestRow();

        for(int i = 0; i < rowLength; ++i)
        {
            PowerColumnData column = new PowerColumnData();
            SetupColumn(column, EPowerColor.BLUE, i);
            SetupColumn(column, EPowerColor.GREEN, i);
            SetupColumn(column, EPowerColor.RED, i);
            SetupColumn(column, EPowerColor.WHITE, i);
            SetupColumn(column, EPowerColor.YELLOW, i);

            // Clicks in any column go through OnClickPower, so unlocked checks and selection
            // handling happen in one place.
            column.OnClickPower = OnClickPower;

            VirtualScrollEntry entry = new VirtualScrollEntry(m_PowerColumnRData, column);

            m_ScrollList.AddItem(entry);
            m_ColumnDataById.Add(column);
        }

        // Add empty cell
        PowerColumnData emptyColumn = new PowerColumnData();
        VirtualScrollEntry emptyColumnEntry = new VirtualScrollEntry(m_PowerColumnRData, emptyColumn);
        m_ScrollList.AddItem(emptyColumnEntry);

        SetupAllPowersStates();
    }

    /// <summary>
    /// Fills one color's slot of a column with that row's aId-th power, reusing the power's
    /// existing ScrollPowerData or creating and storing a new one. The slot is the color's enum
    /// value minus one, so the five row colors must have enum values 1 to 5 to fit the five-slot
    /// array.
    /// </summary>
    public void SetupColumn(PowerColumnData aColumn, EPowerColor aColor, int aId)
    {
        if(mPowerIdsByColor[aColor].Count > aId)
        {
            EPower powerId = mPowerIdsByColor[aColor][aId];

            if(m_ScrollPowerDataById.ContainsKey(powerId))
            {
                aColumn.m_PowerData[(int)aColor - 1] = m_ScrollPowerDataById[powerId];
            }
            else
            {
                ScrollPowerData powerData = new ScrollPowerData(powerId);
                m_ScrollPowerDataById[powerId] = powerData;
                aColumn.m_PowerData[(int)aColor - 1] = powerData;
            }
        }
        else
        {
            aColumn.m_PowerData[(int)aColor - 1] = null;
        }
    }

    /// <summary>
    /// Returns the largest row length, which is the number of filled columns. It returns 0 when all
    /// five rows are empty and -1 only if the dictionary has no rows at all.
    /// </summary>
    private int GetLongestRow()
    {
        int maxLength = -1;

        foreach(KeyValuePair<EPowerColor, List<EPower>> entry in mPowerIdsByColor)
        {
            if(entry.Value.Count > maxLength)
            {
                maxLength = entry.Value.Count;
            }
        }

        return maxLength;
    }

    public void ClearAllColor()
    {
        mPowerIdsByColor[EPowerColor.YELLOW].Clear();
        mPowerIdsByColor[EPowerColor.WHITE].Clear();
        mPowerIdsByColor[EPowerColor.RED].Clear();
        mPowerIdsByColor[EPowerColor.GREEN].Clear();
        mPowerIdsByColor[EPowerColor.BLUE].Clear();
    }

    /// <summary>
    /// With aShowUnlocked true it lists every released power of the color; with false only the
    /// unlocked ones. Because aColor is not NONE, InitPowers spreads these powers across all five
    /// rows.
    /// </summary>
    public void DisplayPowerByColor(EPowerColor aColor, bool aShowUnlocked = false)
    {
        List<PowerData> powerList;

        if(aShowUnlocked)
        {
            powerList = PowerUtil.GetReleasedPowerByColor(aColor);
        }
        else
        {
            powerList = PowerUtil.GetUnlockedReleasedPowerByColor(aColor);
        }

        DisplayPowers(powerList, aColor);
    }

    /// <summary>
    /// Re-marks the power only when it is already the current selection.
    /// </summary>
    protected virtual void SelectDefaultPower(EPower aPower)
    {
        if(mPowerSelected == aPower)
        {
            SetScrollIconSelected(mPowerSelected);
        }
    }

    /// <summary>
    /// Loads the power's voice-over bank only when the bank is set and not already loaded, and
    /// records it so Destroy unloads it later.
    /// </summary>
    protected IEnumerator LoadPowerVO(PowerData aPowerData)
    {
        RData soundBankRData = PowerUtil.GetPowerVOSoundBank(aPowerData);

        if(!RData.IsNullOrEmpty(soundBankRData) && 
            !MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(soundBankRData))
        {
            mPowerSoundBankToUnload.Add(soundBankRData);

            SoundBankInfo info = new SoundBankInfo(soundBankRData, SoundCategory.VO.ToString());

            yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(info);

        }
    }

    /// <summary>
    /// Returns the power's position within its row, which is its column index, or -1 when no row
    /// contains it.
    /// </summary>
    protected int GetPowerColumnIndex(EPower aPowerId)
    {
        foreach(KeyValuePair<EPowerColor, List<EPower>> entry in mPowerIdsByColor)
        {
            if(entry.Value.Contains(aPowerId))
            {
                return entry.Value.IndexOf(aPowerId);
            }
        }

        return -1;
    }


    /// <summary>
    /// Runs while a scanned power is revealed. It locks every icon, disables dragging and
    /// navigation, and shows the info panel. It then waits for the rescan steps (0.5 s, 0.5 s, 1.0
    /// s) or the 2.6 s unlock animation. After that it reports the selection and swaps the old
    /// selection for the new one. Outside the tutorial it unlocks everything and re-enables
    /// dragging when the icon's unlock sequence finishes.
    /// </summary>
    protected virtual IEnumerator WaitForUnlockedFinish(PowerIcon aPowerIcon, bool aIsRescan)
    {
        // Waits one frame before locking the icons.
        yield return null;

        LockAllPowerIcon();

        // The revealed icon is drawn at full alpha while LockAllPowerIcon dims the rest.
        aPowerIcon.SetAlphaForEverythingExceptImage(1.0f);

        if(LockAllNavigation != null)
        {
            LockAllNavigation();
        }

        m_ScrollList.GetListComponent<IDragBehaviour>().Enabled = false;

        if(m_powerInfoPanel != null)
        {
            m_powerInfoPanel.gameObject.SetActive(true);
            m_powerInfoPanel.SetPower(aPowerIcon.Power);
        }

        if(aIsRescan)
        {
            aPowerIcon.HidePowerLevel();
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(aPowerIcon.PlayRescanAnimation());
            yield return new WaitForSeconds(0.5f);
            aPowerIcon.SetIsCurrentlySelected();
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            StartCoroutine(aPowerIcon.PlayUnlockAnimation());
            yield return new WaitForSeconds(2.6f);
            aPowerIcon.SetIsCurrentlySelected();
        }


        if(OnPowerSelected != null)
        {
            OnPowerSelected(aPowerIcon.Power);
        }


        if(mPowerSelected != EPower.NONE)
        {
            // The previous selection must have scroll data here, since the indexer is used without
            // a lookup check.
            m_ScrollPowerDataById[mPowerSelected].SetIsAvailable();
        }

        mPowerSelected = aPowerIcon.Power;

        if(!MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
        {
            UnlockAllPowerIcon();
            m_ScrollPowerDataById[aPowerIcon.Power].m_IsSelected = true;
            m_ScrollPowerDataById[aPowerIcon.Power].m_IsCurrentlySelected = true;
            aPowerIcon.SetIsSelected();
            aPowerIcon.SetIsCurrentlySelected();
            aPowerIcon.OnUnlockSequenceFinished += UnLockScrollList;

            if(UnlockAllNavigation != null)
            {
                UnlockAllNavigation();
            }
        }
        else if(MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() != ETutorialStep.PowerCollectionDialog &&
            MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() != ETutorialStep.PowerCollectionUnlockPower)
        {
            UnlockAllPowerIcon();
            aPowerIcon.OnUnlockSequenceFinished += UnLockScrollList;
        }

        if(ForceOpenPanel != null)
        {
            ForceOpenPanel();
        }

        PowerSelectorManager.PowerUnlockedFromScanning = false;

    }

    /// <summary>
    /// Re-enables dragging and unsubscribes itself, so each subscription fires only once.
    /// </summary>
    private void UnLockScrollList(PowerIcon aPowerIcon)
    {
        m_ScrollList.GetListComponent<IDragBehaviour>().Enabled = true;
        aPowerIcon.OnUnlockSequenceFinished -= UnLockScrollList;
    }

    /// <summary>
    /// Dims and locks the icons in every column that has a view and sets m_IsLocked on all stored
    /// data, so columns without a view also show as locked once their view is created.
    /// </summary>
    private void LockAllPowerIcon()
    {   
        for(int i = 0; i < m_ColumnDataById.Count; ++i)
        {
            IVirtualScrollItemMetaData column = m_ScrollList.GetItemAt(i);

            if(column.Target != null)
            {
                PowerColumn powerColumn = (column.Target as PowerColumn);

                for(int j = 0; j < NB_POW_BY_COL; j++)
                {
                    PowerIcon icon = powerColumn.m_Icons[j];
                    icon.SetIsLocked(false);
                    icon.SetAlphaForEverythingExceptImage(icon.m_LockedAlpha);
                }
            }

            for(int j = 0; j < NB_POW_BY_COL; j++)
            {
                if(m_ColumnDataById[i].m_PowerData[j] != null)
                {
                    m_ColumnDataById[i].m_PowerData[j].m_IsLocked = true;
                }
            }
        }
    }

    /// <summary>
    /// Handlers can be detached only from icons whose columns currently have a view.
    /// </summary>
    private void RemoveUnlockSequenceFinishedEvent()
    {
        for(int i = 0; i < m_ColumnDataById.Count; ++i)
        {
            IVirtualScrollItemMetaData column = m_ScrollList.GetItemAt(i);

            if(column.Target != null)
            {
                PowerColumn powerColumn = (column.Target as PowerColumn);

                for(int j = 0; j < NB_POW_BY_COL; j++)
                {
                    powerColumn.m_Icons[j].OnUnlockSequenceFinished -= UnLockScrollList;
                }
            }
        }
    }

    /// <summary>
    /// Undoes LockAllPowerIcon for unlocked powers only. Their icons become available and their
    /// data loses the locked and selected flags. Every visible icon gets the unlocked alpha, and
    /// locked powers keep their data flags.
    /// </summary>
    private void UnlockAllPowerIcon()
    {
        PowerProgressionManager powerManager = ProgressionManager.PowerProgressionManager;

        for(int i = 0; i < m_ColumnDataById.Count; ++i)
        {
            IVirtualScrollItemMetaData column = m_ScrollList.GetItemAt(i);

            if(column.Target != null)
            {
                PowerColumn powerColumn = (column.Target as PowerColumn);

                for(int j = 0; j < NB_POW_BY_COL; j++)
                {
                    PowerIcon icon = powerColumn.m_Icons[j];

                    if(powerManager.IsPowerUnlocked(icon.Power))
                    {
                        icon.SetIsAvailable();
                    }

                    icon.SetAlphaForEverythingExceptImage(icon.m_UnlockedAlpha);
                }
            }

            for(int j = 0; j < NB_POW_BY_COL; j++)
            {
                if(m_ColumnDataById[i].m_PowerData[j] != null && powerManager.IsPowerUnlocked(m_ColumnDataById[i].m_PowerData[j].m_PowerId))
                {
                    m_ColumnDataById[i].m_PowerData[j].m_IsLocked = false;
                    m_ColumnDataById[i].m_PowerData[j].m_IsSelected = false;
                }
            }
        }
    }

    /// <summary>
    /// Override point for subclasses to leave powers out of the grid; the base class keeps all of
    /// them.
    /// </summary>
    protected virtual bool NeedToSkipPower (EPower aPower)
    {
        return false;
    }
}

public class PowerGridUI
{
    public RectTransform Row;
    public TMPro.TextMeshProUGUI Count;
}

/// <summary>
/// Per-power display flags kept outside the views. m_IsSelected and m_IsCurrentlySelected are set
/// together by the selection code, and SetIsAvailable clears all three flags.
/// </summary>
public class ScrollPowerData
{
    public EPower m_PowerId;
    public bool m_IsSelected;
    public bool m_IsCurrentlySelected;
    public bool m_IsLocked;

    public ScrollPowerData(EPower aId)
    {
        m_PowerId = aId;
        m_IsSelected = false;
        m_IsLocked = false;
        m_IsCurrentlySelected = false;
    }

    public void SetIsAvailable()
    {
        m_IsLocked = false;
        m_IsSelected = false;
        m_IsCurrentlySelected = false;
    }
}

/// <summary>
/// One grid column: a slot per row color, indexed by color enum value minus one, null where that
/// row has no power at this column.
/// </summary>
public class PowerColumnData
{
    public ScrollPowerData[] m_PowerData = new ScrollPowerData[5];
    public System.Action<EPower> OnClickPower;

    /// <summary>
    /// Linear search of the five slots; returns null when the power is not in this column.
    /// </summary>
    public ScrollPowerData GetPowerData(EPower aId)
    {
        for(int i = 0; i < 5; ++i)
        {
            if(m_PowerData[i] != null && m_PowerData[i].m_PowerId == aId)
            {
                return m_PowerData[i];
            }
        }

        return null;
    }
}

public class PowerInfoPanel : MonoBehaviour
{
    private const string CATEGORY_BASIC = "Power/Category/Basic";
    #region Public Attributes
    public TMPro.TextMeshProUGUI m_PowerName;
    public TMPro.TextMeshProUGUI m_PowerDescription;
    public TMPro.TextMeshProUGUI m_PowerCategory;
    public ButtonIgloo m_FriendButton;
    public List<GameObject> IconFamilyColors;
    public List<GameObject> ArrowGuides;
    public TextMeshProUGUI m_PowerCollectionIDLabel;
    public TextMeshProUGUI m_PowerTypeLabel;
    public EPower m_CurrentDisplayedPower = EPower.NONE;
    public int m_PowerCount = 0;
    #endregion

    private const string STAR_IMAGE_NAME = "UiStar{0}_Ui";
    private const string STAR_IMAGE_EMPTY_NAME = "UiStarEmpty_Ui";

    /// <summary>
    /// Fills the panel for one power; passing NONE clears the texts and hides the panel. aIndex
    /// picks which arrow guide DisplayStar shows.
    /// </summary>
    public virtual void SetPower(EPower aPower, int aIndex = -1)
    {
        if(aPower == EPower.NONE)
        {
            m_PowerName.text = string.Empty;
            m_PowerDescription.text = string.Empty;

            m_PowerCategory.text = string.Empty;

            gameObject.SetActive(false);
                                                 
            return;
        }
        else
        {
            if(!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
        
        PowerData powerData = PowerUtil.GetPowerData(aPower);
        m_PowerName.text = powerData.m_PowerNameLocID.Text;
        m_PowerDescription.text = powerData.m_PowerDescLocID.Text;
        m_PowerCategory.text = LocalizationManager.GetTermTranslation(CATEGORY_BASIC);

        DisplayStar(powerData.PowerID, aIndex);

        PowerProgressionManager powerManager = ProgressionManager.PowerProgressionManager;

        if(m_FriendButton != null)
        {
            m_FriendButton.interactable = powerManager.IsPowerUnlocked(aPower);
        }

        int collectionID = powerData.CollectionID;
        // Pads to three digits, so collection 7 shows "#007".
        m_PowerCollectionIDLabel.text = "#" + collectionID.ToString("000");

        string type;

        switch(powerData.m_PowerType)
        {
            case EPowerType.CONTROL: type = LocalizationManager.GetTermTranslation("PowerInfo/PowerType/Control");
                break;
            case EPowerType.DAMAGE: type = LocalizationManager.GetTermTranslation("PowerInfo/PowerType/Damage");
                break;
            case EPowerType.SUMMON: type = LocalizationManager.GetTermTranslation("PowerInfo/PowerType/Summon");
                break;
            case EPowerType.UTILITY: type = LocalizationManager.GetTermTranslation("PowerInfo/PowerType/Utility");
                break;
            default: type = string.Empty;
                break;
        }

        m_PowerTypeLabel.text = type;
        m_CurrentDisplayedPower = aPower;
    }


    /// <summary>
    /// Shows only the family-color object for the power's color and writes its star count out of
    /// five, for example "3/5", into that object's second child. Index 0, 1 or 2 shows the matching
    /// arrow guide only; any other index leaves the arrows as they were.
    /// </summary>
    private void DisplayStar(EPower aPower, int aIndex)
    {
        PowerProgression powerProg =  ProgressionManager.PowerProgressionManager.GetProgression(aPower);

        foreach(GameObject iconFamilyColor in IconFamilyColors)
        {
            iconFamilyColor.SetActive(false);
        }

        switch(aIndex)
        {
            case 0: ArrowGuides[0].SetActive(true);
                    ArrowGuides[1].SetActive(false);
                    ArrowGuides[2].SetActive(false);
                break;
            case 1: ArrowGuides[0].SetActive(false);
                    ArrowGuides[1].SetActive(true);
                    ArrowGuides[2].SetActive(false);
                break;
            case 2: ArrowGuides[0].SetActive(false);
                    ArrowGuides[1].SetActive(false);
                    ArrowGuides[2].SetActive(true);
                break;
            default: break;
        }

        GameObject currentShownFamilyColor = null;

        switch(PowerUtil.GetPowerData(aPower).PowerColor)
        {
                case EPowerColor.BLUE:
                    currentShownFamilyColor = IconFamilyColors[0];
                    break;
                case EPowerColor.GREEN:
                    currentShownFamilyColor = IconFamilyColors[1];
                    break;
                case EPowerColor.RED:
                    currentShownFamilyColor = IconFamilyColors[2];
                    break;
                case EPowerColor.WHITE:
                    currentShownFamilyColor = IconFamilyColors[3];
                    break;
                case EPowerColor.YELLOW:
                    currentShownFamilyColor = IconFamilyColors[4];
                    break;
        }

        currentShownFamilyColor.SetActive(true);

        TMPro.TextMeshProUGUI starCounter = currentShownFamilyColor.transform.GetChild(1).gameObject.GetComponent<TMPro.TextMeshProUGUI>();

        if(starCounter)
        {
            starCounter.text = powerProg.StarCount.ToString() + "/5";
        }
    }
}
