/*
 * Drives the cheat menu: a section selection panel plus one panel per cheat category, with the
 * panel held in mCurrentPanel as the one on display. Each section handler hides the current panel,
 * swaps in its target, shows it and sets the title. Update maps each panel's keyboard shortcut
 * onto those same handlers. The back button is wired both to close the cheats and to return to
 * section selection, and OnDestroy removes both subscriptions. The IDisplayCheat members stay
 * empty, so the cheat controls live in the section panels themselves.
 */
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CheatScreen : FrimaEngine.UIScreen, FrimaEngine.IDisplayCheat {

    /// <summary>
    /// Depth written to the first screen camera in Start; Unity draws cameras with a higher depth
    /// later, so this lifts the cheat screen above cameras with a lower depth.
    /// </summary>
    private const int CAMERA_FORCED_DEPTH = 200;

    public Text m_Title;

    public CheatSectionPanel SectionSelectionPanel;
    public CheatSectionPanel KnightCheatsPanel;
    public CheatSectionPanel PowerCheatsPanel;
    public CheatSectionPanel BattleCheatsPanel;
    public CheatSectionPanel InventoryCheatsPanel;
    public CheatSectionPanel ProgressionCheatsPanel;
    public CheatSectionPanel SystemCheatsPanel;
    public CheatSectionPanel MonsterSpawnerPanel;
    public CheatSectionPanel VideoTesterCheatPanel;

    public Text m_KnightTitle;
    public Text m_PowerTitle;
    public Text m_BattleTitle;
    public Text m_InventoryTitle;
    public Text m_ProgressionTitle;
    public Text m_SystemTitle;
    public Text m_MonsterTitle;

    public ImageIgloo Background;

    #region panel data
    /// <summary>
    /// Panel currently on display; every section switch hides it before replacing it, so it must
    /// not be null once Start has run.
    /// </summary>
    private CheatSectionPanel mCurrentPanel;
    #endregion

    #region section data
    private List<string> mSectionNameList;
    #endregion

    #region Init
    void Start() {
        // The screen opens on section selection, and the category panels below are hidden behind
        // it.
        mCurrentPanel = SectionSelectionPanel;
        mCurrentPanel.Show();

        KnightCheatsPanel.Hide();
        PowerCheatsPanel.Hide();
        BattleCheatsPanel.Hide();
        InventoryCheatsPanel.Hide();
        ProgressionCheatsPanel.Hide();
        SystemCheatsPanel.Hide();


        m_Title.text = "Cheat Section Screen";

        // Appends the shortcut key name to each section label, e.g. a label "Knight" with
        // KeyCode.K becomes "Knight\n (K)"; Start runs once per instance, so each suffix is added
        // once.
        m_KnightTitle.text = m_KnightTitle.text + "\n (" + KnightCheatsPanel.m_KeyboardShortcut.ToString() + ")";
        m_PowerTitle.text = m_PowerTitle.text + "\n (" + PowerCheatsPanel.m_KeyboardShortcut.ToString() + ")";
        m_BattleTitle.text = m_BattleTitle.text + "\n (" + BattleCheatsPanel.m_KeyboardShortcut.ToString() + ")";
        m_InventoryTitle.text = m_InventoryTitle.text + "\n (" + InventoryCheatsPanel.m_KeyboardShortcut.ToString() + ")";
        m_ProgressionTitle.text = m_ProgressionTitle.text + "\n (" + ProgressionCheatsPanel.m_KeyboardShortcut.ToString() + ")";
        m_SystemTitle.text = m_SystemTitle.text + "\n (" + SystemCheatsPanel.m_KeyboardShortcut.ToString() + ")";
        m_MonsterTitle.text = m_MonsterTitle.text + "\n (" + MonsterSpawnerPanel.m_KeyboardShortcut.ToString() + ")";

        // Assumes the screen has at least one camera in m_ScreenCameras.
        m_ScreenCameras[0].depth = CAMERA_FORCED_DEPTH;

        // Both handlers hang on the same event and run in subscription order: a back press first
        // asks CheatManagerNex to hide the cheats, then resets this screen to section selection.
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnCloseClick;
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackButtonClick;
    }
    #endregion

    #region Update
    void Update() {
        // The else-if chain handles at most one shortcut per frame; if two keys go down together,
        // the section listed earlier wins. The video tester section is reached only through its
        // own handler.
        if(Input.GetKeyDown(KnightCheatsPanel.m_KeyboardShortcut)) {
            OnKnightCheatsSectionClick();
        } else if(Input.GetKeyDown(PowerCheatsPanel.m_KeyboardShortcut)) {
            OnPowerCheatsSectionClick();
        } else if(Input.GetKeyDown(BattleCheatsPanel.m_KeyboardShortcut)) {
            OnBattleCheatsSectionClick();
        } else if(Input.GetKeyDown(InventoryCheatsPanel.m_KeyboardShortcut)) {
            OnInventoryCheatsSectionClick();
        } else if(Input.GetKeyDown(ProgressionCheatsPanel.m_KeyboardShortcut)) {
            OnProgressionCheatsSectionClick();
        } else if(Input.GetKeyDown(SystemCheatsPanel.m_KeyboardShortcut)) {
            OnSystemCheatsSectionClick();
        } else if(Input.GetKeyDown(MonsterSpawnerPanel.m_KeyboardShortcut)) {
            OnMonsterSpawnerSectionClick();
        }
    }
    #endregion

    /// <summary>
    /// Empty IDisplayCheat members required by the interface; each section panel holds its own
    /// cheat controls.
    /// </summary>
    public void HideContent() {
        //Nothing here
    }

    public void SetContent(List<FrimaEngine.AbstractCheatManager.MethodCheat> aMethodes) {
        //Nothing here
    }

    public void ShowContent() {
        //Nothing here
    }

    /// <summary>
    /// Each section handler runs the same steps in order: hide the old panel, point mCurrentPanel
    /// at the new one, show it, then retitle the screen.
    /// </summary>
    public void OnKnightCheatsSectionClick() {
        mCurrentPanel.Hide();
        mCurrentPanel = KnightCheatsPanel;
        mCurrentPanel.Show();

        m_Title.text = "Unlock Knight Cheat Screen";
    }

    public void OnPowerCheatsSectionClick() {
        mCurrentPanel.Hide();
        mCurrentPanel = PowerCheatsPanel;
        mCurrentPanel.Show();

        m_Title.text = "Unlock Powers Cheat Screen";
    }

    public void OnBattleCheatsSectionClick() {
        mCurrentPanel.Hide();
        mCurrentPanel = BattleCheatsPanel;
        mCurrentPanel.Show();

        // The battle section is the only one that hides the background, and only OnBackButtonClick
        // turns it back on.
        Background.gameObject.SetActive(false);

        m_Title.text = "Battle Cheat Screen";
    }

    public void OnInventoryCheatsSectionClick() {
        mCurrentPanel.Hide();
        mCurrentPanel = InventoryCheatsPanel;
        mCurrentPanel.Show();

        m_Title.text = "Inventory Cheat Screen";
    }

    public void OnProgressionCheatsSectionClick() {
        mCurrentPanel.Hide();
        mCurrentPanel = ProgressionCheatsPanel;
        mCurrentPanel.Show();

        m_Title.text = "Progression Cheat Screen";
    }

    public void OnSystemCheatsSectionClick() {
        mCurrentPanel.Hide();
        mCurrentPanel = SystemCheatsPanel;
        mCurrentPanel.Show();

        m_Title.text = "System Cheat Screen";
    }

    public void OnVideoTesterCheatsSectionClick() {
        mCurrentPanel.Hide();
        mCurrentPanel = VideoTesterCheatPanel;
        mCurrentPanel.Show();

        m_Title.text = "Video Tester Cheat Screen";
    }

    /// <summary>
    /// Closes the whole cheat menu through CheatManagerNex rather than just the current panel.
    /// </summary>
    public void OnCloseClick() {
        MonoSingleton<CheatManagerNex>.Instance.HideCheats();
    }

    /// <summary>
    /// Returns to section selection from any category and restores the background that the battle
    /// section hides.
    /// </summary>
    public void OnBackButtonClick() {
        mCurrentPanel.Hide();
        mCurrentPanel = SectionSelectionPanel;
        mCurrentPanel.Show();

        Background.gameObject.SetActive(true);

        m_Title.text = "Cheat Section Screen";
    }

    /// <summary>
    /// Unsubscribes both back-button handlers before the base teardown, so the InputManager
    /// singleton keeps no references to a destroyed screen.
    /// </summary>
    protected override void OnDestroy() {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackButtonClick;
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnCloseClick;

        base.OnDestroy();
    }

    /// <summary>
    /// Is used to request and display the spawn monster state
    /// </summary>
    public void OnMonsterSpawnerSectionClick() {
        // Hides the current panel without replacing mCurrentPanel, then opens the spawn-monster
        // widget screen and closes the cheats; a later back press hides that panel again and shows
        // section selection.
        mCurrentPanel.Hide();

        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.DebugSpawnMonster);
        MonoSingleton<CheatManagerNex>.Instance.HideCheats();
    }
}
