/*
 * Shows the briefing panel for one mission before a fight. InitInfos reads the MissionData passed
 * by the screen manager, fills the title, description, required level, XP, chest and difficulty
 * icons, and starts a coroutine that loads the mini-boss portrait and name. The Fight button
 * either fills the power slots automatically and starts combat, or opens the power selector scene
 * when four or more powers are unlocked. The back-button handler is subscribed in InitInfos and
 * removed in OnDestroy, so InitInfos must run before the screen is destroyed for the pair to
 * match.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;
using UnityEngine.UI;
using TMPro;

public class MissionBriefing : UIScreen
{
	/// <summary>
	/// Format templates whose {0} is filled with the suffix constants below; for example
	/// UI_DEATH_IMAGE with UI_DEATH_EASY gives "UiIconDeathEasy_Ui".
	/// </summary>
	private const string UI_BOSS_IMAGE = "UiMonster{0}_Ui";
	private const string UI_DEATH_IMAGE = "UiIconDeath{0}_Ui";
	private const string UI_ENEMY_DIFFICULTY_BACKGROUND = "UiPanel02{0}_Ui";

	private const string UI_DEATH_EASY = "Easy";
	private const string UI_DEATH_MEDIUM = "Medium";
	private const string UI_DEATH_HARD = "Hard";
	private const string UI_DEATH_BOSS = "Boss";
	private const string UI_DEATH_EMPTY = "Empty";
	private const string UI_GREEN_DIFFICULTY = "Green";
	private const string UI_YELLOW_DIFFICULTY = "Yellow";
	private const string UI_RED_DIFFICULTY = "Red";

	public TextMeshProUGUI MaximumLootText;
	public TextMeshProUGUI MiniBossEnemyTypeText;
	public TextMeshProUGUI m_ExpText;

	public Image BossImage;

	/// <summary>
	/// SetFightTypeIcon writes indexes 0, 1 and 2, so this list needs at least three images.
	/// </summary>
	public List<ImageIgloo> DifficultyImages;
	public ImageIgloo EnemyDifficultyBackgroundImage;

	public TextMeshProUGUI MissionTitle;
	public TextMeshProUGUI MissionDesc;
	public TextMeshProUGUI RequiredLevelText;

    public TextMeshProUGUI m_ChestText;
    public ImageIgloo m_ChestImage;

    public ButtonIgloo m_StartLvlBtn;

	/// <summary>
	/// Both chest lists are indexed by the numeric value of the mission's BattleType, so each needs
	/// an entry at that value in enum order.
	/// </summary>
	public List<string> m_ChestString;
	public List<LocalizationID> m_ChestID;

    public GameObject m_LevelRequirementPanel;

    /// <summary>
    /// Set once in InitInfos; every other method reads it and assumes it is not null.
    /// </summary>
    private MissionData mFightData;

    private const int CHEST_MATERIAL_ID = 0;
    private const int GLOW_MATERIAL_ID = 1;

    public override void InitInfos(object a_Infos)
    {
        // Expects an object[] with the MissionData at index 0; any other argument leaves infos
        // null and the next line throws.
        object[] infos = a_Infos as object[];

        mFightData = infos[0] as MissionData;

        DisplayMaximumLoot();        

        MissionTitle.text = mFightData.m_MissionNameID.Text;
        MissionDesc.text = mFightData.m_MissionDescriptionID.Text;
        // The label's current text is the format template, so the placeholder is replaced in place
        // and a second call would find no {0} left to fill.
        RequiredLevelText.text = string.Format(RequiredLevelText.text, mFightData.BattleLevelRequirement);

        m_ExpText.text = mFightData.EndBattleXP.ToString();

        SetFightTypeIcon();

		m_ChestImage.SpriteName = m_ChestString[(int)mFightData.BattleType];
		m_ChestImage.Refresh();

		m_ChestText.text = m_ChestID[(int)mFightData.BattleType].Text;

        // The button is enabled only when the character level is at or above the requirement; for
        // example a requirement of 5 with level 4 disables it.
        m_StartLvlBtn.interactable = (mFightData.BattleLevelRequirement <= MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel);
        // The requirement panel is shown exactly when the button cannot be pressed.
        m_LevelRequirementPanel.SetActive(!m_StartLvlBtn.IsInteractable());

        // The base call comes after the fields are filled, so the widgets already hold mission
        // data by that point.
        base.InitInfos(a_Infos);

        // Load the boss image
        StartCoroutine(LoadEnemyDataInfo());

        // Matched by the removal in OnDestroy.
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
    }

    private IEnumerator LoadEnemyDataInfo()
    {
        // Loads the enemy data asynchronously; the portrait and name are filled only after the
        // load finishes, so they can lag a frame or more behind the rest of the panel.
        RData enemyDataRData = EEnemyMap.GetValue(mFightData.MinibossEnemyType);
        yield return enemyDataRData.Load();
        EnemyData enemyData = enemyDataRData.target as EnemyData;

		// Spaces are stripped from the formatted name, so an enemy named "Big Rat" loads
		// "Combat/UI/Portraits/UiMonsterBigRat_Ui".
		BossImage.sprite = UnityEngine.Resources.Load<Sprite>("Combat/UI/Portraits/" + string.Format(UI_BOSS_IMAGE, enemyData.Name).Replace(" ", string.Empty));

        MiniBossEnemyTypeText.text = enemyData.m_NameLocID.Text;

        // The RData is released once the name and sprite have been copied out.
        enemyDataRData.Dispose();
    }

    public void OnClickBack()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

    protected override void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;

        base.OnDestroy();
    }

    public void OnClickFight()
    {
        // With fewer than four unlocked powers there is no choice to make, so the slots are filled
        // automatically and combat starts at once.
        if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount < 4)
        {

            AutoSelectPower();
            LaunchBattle();
        }
        else
        {
            ScreenInfo lNextInfo = new ScreenInfo(EScreen.PowerSelectorCollection, new object[] {
				mFightData
            });

            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerSelectorBattle, true, lNextInfo, false, false, true);
        }
    }

    private void AutoSelectPower()
    {
        ReadOnlyCollection<EPower> lPowersArray = ProgressionManager.PowerProgressionManager.UnlockedPower;

        // Unlocked power i goes into inventory slot i, in the order the progression manager lists
        // them.
        for (int i = 0; i < lPowersArray.Count; i++)
        {
            MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(i, lPowersArray[i]);
        }
    }

    private void LaunchBattle()
    {
        TutorialManager battleTutorialManager = MonoSingleton<TutorialManager>.Instance;
        MissionData battleTutorialData = battleTutorialManager.GetCurrentTutorialMission();

        // When this mission is the active tutorial mission, BeginCombat is not called here; the
        // save below runs in both cases.
        if (battleTutorialManager.IsTutorialActive && battleTutorialData == mFightData)
        {
        }
        else
        {
            CombatTransitionManager.Instance.BeginCombat(mFightData);
        }

        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }

    private void DisplayMaximumLoot()
    {
        MaximumLootText.text = string.Format(MaximumLootText.text, mFightData.EndBattleXP.ToString());
    }

    private void SetFightTypeIcon()
    {
        // Each type sets all three death icons and the background: EASY gives one easy icon, two
        // empty and green; REGULAR two medium, one empty and yellow; HARD three hard and red; BOSS
        // three boss and red. Any other value leaves the images unchanged.
        switch (mFightData.BattleType)
        {
            case EBattleType.EASY:
                DifficultyImages[0].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_EASY);
                DifficultyImages[0].Refresh();
                DifficultyImages[1].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_EMPTY);
                DifficultyImages[1].Refresh();
                DifficultyImages[2].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_EMPTY);
                DifficultyImages[2].Refresh();
                EnemyDifficultyBackgroundImage.SpriteName = string.Format(UI_ENEMY_DIFFICULTY_BACKGROUND, UI_GREEN_DIFFICULTY);
            	EnemyDifficultyBackgroundImage.Refresh();
				break;
            case EBattleType.REGULAR:
                DifficultyImages[0].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_MEDIUM);
                DifficultyImages[0].Refresh();
                DifficultyImages[1].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_MEDIUM);
                DifficultyImages[1].Refresh();
                DifficultyImages[2].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_EMPTY);
                DifficultyImages[2].Refresh();
                EnemyDifficultyBackgroundImage.SpriteName = string.Format(UI_ENEMY_DIFFICULTY_BACKGROUND, UI_YELLOW_DIFFICULTY);
             	EnemyDifficultyBackgroundImage.Refresh();
				break;
            case EBattleType.HARD:
                DifficultyImages[0].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_HARD);
                DifficultyImages[0].Refresh();
                DifficultyImages[1].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_HARD);
                DifficultyImages[1].Refresh();
                DifficultyImages[2].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_HARD);
                DifficultyImages[2].Refresh();
                EnemyDifficultyBackgroundImage.SpriteName = string.Format(UI_ENEMY_DIFFICULTY_BACKGROUND, UI_RED_DIFFICULTY);
                EnemyDifficultyBackgroundImage.Refresh();
				break;
            case EBattleType.BOSS:
                DifficultyImages[0].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_BOSS);
                DifficultyImages[0].Refresh();
                DifficultyImages[1].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_BOSS);
                DifficultyImages[1].Refresh();
                DifficultyImages[2].SpriteName = string.Format(UI_DEATH_IMAGE, UI_DEATH_BOSS);
                DifficultyImages[2].Refresh();
                EnemyDifficultyBackgroundImage.SpriteName = string.Format(UI_ENEMY_DIFFICULTY_BACKGROUND, UI_RED_DIFFICULTY);
                EnemyDifficultyBackgroundImage.Refresh();
				break;
            default:
                break;
        }
    }
}
