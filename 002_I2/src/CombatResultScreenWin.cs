/*
 * Plays the win result sequence after a combat. First an experience panel counts down the XP gain
 * and fills the level bar. After Next, a blueprint panel reveals the won blueprints and moves the
 * mission's memory bits into the bank, then shows buttons that lead to the world map, credits, an
 * override scene or the knight upgrade room. InitInfos must supply the MissionData before Start,
 * because Setup reads it to work out the XP, the memory-bit total, the blueprint rolls and the
 * button choice. Start runs Setup and then loads the sound bank, whose callback hides the
 * transition and starts the experience coroutine.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System.Collections.Generic;

public class CombatResultScreenWin : UIScreen
{
    const string LOCLEVEL = "Generic/Level";
    const string LOC_TEAM_NAME = "KnightSelector/NexoTeam";
    const string LOC_MISSION = "ResultScreen/MissionCompleted_01";
    const string LOC_COMPLETE = "ResultScreen/MissionCompleted_02";
    const string LOC_REWARD = "Reward/Reward";
    const string LOC_TOTAL = "ResultScreen/Total";
    const string LOC_LEVELUP = "LevelUpScreen/LevelUp";
    const string MERLOCTAG = "Merloc";

    const string BLUEPRINTIMAGEPATH = "Screens/ResultScreen/Images/";

    const string FADEOUT = "OnFadeOut";
    const string LEVELUP = "OnLevelUp";
    const string REWARDMEMORYBITS = "OnRewardMemoryBits";

    const string IN_SFX = "ResultScreen_In_SFX";
    const string OUT_SFX = "Result Screen_OUT_SFX";
    const string BOOP_SFX = "ResultScreen_Boop_SFX";
    const string FLASH_SFX = "ResultScreen_Flash_SFX";
    const string LEVEL_SFX = "ResultScreen_LevelUp_SFX";
    const string BUTTON_SFX = "Resultscreen_ButtonPress_SFX";

    /// <summary>
    /// When any handler is attached, FadeOutToWorldMap calls it instead of changing scene, so a
    /// caller can decide where the world map button leads.
    /// </summary>
    public event System.Action OnContinue;

    public NexProgressBar m_ExperienceBar;
    /// <summary>
    /// Seconds the experience panel stays up before the XP countdown starts.
    /// </summary>
    public float m_ExperienceScreenActionDelay = 3.0f;

    public TMPro.TextMeshProUGUI m_LevelTextLabel;
    public TMPro.TextMeshProUGUI m_LevelNumberLabel;
    public TMPro.TextMeshProUGUI m_NexoTeamLabel;
    public TMPro.TextMeshProUGUI m_MissionLabel;
    public TMPro.TextMeshProUGUI m_CompleteLabel;
    public TMPro.TextMeshProUGUI m_RewardLabel;
    public TMPro.TextMeshProUGUI m_TotalLabel;
    public TMPro.TextMeshProUGUI m_LevelUpLabel;

    public LootCounter m_ExperienceGained;

    /// <summary>
    /// These delays and m_OutDelay drive BlueprintScreenFlow and the two fade-out coroutines. With
    /// the defaults, the blueprint panel appears 1 + 2 seconds after Next is pressed and rewards
    /// start one second later. Scene changes happen two seconds after a button press.
    /// </summary>
    public float m_BlueprintScreenFadeInDelay = 2.0f;             
    public float m_BlueprintScreenActionDelay = 1.0f;
    public float m_BlueprintScreenFadeOutDelay = 2.0f;

    public float m_FlashSFXDelay = 1.0f;
    public float m_OutDelay = 1.0f;

    public Animator m_ExperienceResultScreenAnimator;
    public Animator m_BlueprintResultScreenAnimator;

    public GameObject m_ExperienceIcon;
    public GameObject m_ExperienceLabel;

    public GameObject m_MemoryBitRewardIcon;
    public LootCounter m_MemoryBitsBank;
    public LootCounter m_MemoryBitsGained;

    public GameObject m_NextButton;

    public GameObject m_ButtonParent;
    public GameObject m_WorldMapButton;
    public GameObject m_WorldMapButtonHitBox;
    public GameObject m_BigWorldMapButton;
    public GameObject m_BigWorldMapButtonHitBox;
    public GameObject m_KnightUpgradeButton;
    public GameObject m_KnightUpgardeButtonHitBox;

    public UiBlueprint[] m_blueprints;

    public SoundBankInfo m_SoundBankInfo;

    /// <summary>
    /// Button choice made by SetupButtons and applied by DisplayButtons once the save completes.
    /// </summary>
    bool m_UseBigWorldMapButton;
    bool m_UseWorldMapButton;
    bool m_UseKnightUpgradeButton;

    MissionData m_MissionData;

    /// <summary>
    /// In-battle memory bits plus the end-of-mission reward; this is the total shown and moved into
    /// the bank.
    /// </summary>
    int m_LootEarned;
    int m_ExperienceToAdd;

    /// <summary>
    /// Expects an object array whose first element is the MissionData, set before Start runs Setup.
    /// </summary>
    public override void InitInfos(object a_Infos) {
        object[] objs = (object[])a_Infos;
        m_MissionData = objs[0] as MissionData;
    }

    void Start()
    {
        Setup(); 

        // Setup runs first so the panels are hidden and the counters filled before the bank loads;
        // the load callback then starts the flow.
        AudioManager.Instance.LoadSoundBank(m_SoundBankInfo, StartResultScreenFlow);
    }

    public void StartResultScreenFlow(SoundBankInfo aLoadedSoundBank)
    {
        UnityScreenManagerGame.Instance.HideTransition();
        StartCoroutine(ExperienScreenFlow());
    }

    IEnumerator ExperienScreenFlow()
    {
        AudioManager.Instance.PlaySound(IN_SFX);
        m_ExperienceResultScreenAnimator.gameObject.SetActive(true);
        yield return new WaitForSeconds(m_ExperienceScreenActionDelay);

        // Next only appears after the XP countdown and any level-up bar reset finish, so the
        // blueprint panel cannot start mid-animation.
        yield return StartCoroutine(AddExperience());
        m_NextButton.SetActive(true);
    }

    IEnumerator BlueprintScreenFlow()
    {
        // Fades the experience panel, then waits m_OutDelay and m_BlueprintScreenFadeInDelay
        // before showing the blueprint panel.
        m_ExperienceResultScreenAnimator.SetTrigger(FADEOUT);
        yield return new WaitForSeconds(m_OutDelay);
        AudioManager.Instance.PlaySound(OUT_SFX);

        yield return new WaitForSeconds(m_BlueprintScreenFadeInDelay);
        AudioManager.Instance.PlaySound(IN_SFX);
        m_BlueprintResultScreenAnimator.gameObject.SetActive(true);

        yield return new WaitForSeconds(m_BlueprintScreenActionDelay);
        // Reveals the won slots and starts the memory-bit transfer at the same moment; the buttons
        // follow when that transfer's save completes.
        DisplayBluerpintRewards();
        AddMemoryBitToInventory();
    }  

    public void OnWorldMapButtonClick()
    {
        AudioManager.Instance.PlaySound(BUTTON_SFX);
        StartCoroutine(FadeOutToWorldMap());
    }

    IEnumerator FadeOutToWorldMap()
    {                
        // Buttons are hidden and the bank unloaded at once, before the wait, so another click
        // cannot start a second transition.
        FadeOutBlueprintScreen();
        AudioManager.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);

        yield return new WaitForSeconds(m_BlueprintScreenFadeOutDelay);

        // A subscriber takes priority over every scene choice. Otherwise credits win over an
        // override scene, and default(EScene) means no override.
        if (OnContinue != null) {
            OnContinue();
        }
        else if (m_MissionData.m_RollCredits) {
            UnityScreenManagerGame.Instance.ChangeLevel(EScene.WorldMap, true,
                                                        new ScreenInfo(EScreen.CreditScreen, null));
        } 
        else if (m_MissionData.m_OverrideEndLevelNextScene != default(EScene)) { 
            UnityScreenManagerGame.Instance.ChangeLevel(m_MissionData.m_OverrideEndLevelNextScene);
        }       
        else {
            UnityScreenManagerGame.Instance.ChangeLevel(EScene.WorldMap);
        }
    }

    public void OnKnightUpgradeButtonClick()
    {
        AudioManager.Instance.PlaySound(BUTTON_SFX);
        StartCoroutine(FadeOutToKnightUpgarde());
    }

    IEnumerator FadeOutToKnightUpgarde()
    {                
        FadeOutBlueprintScreen();
        AudioManager.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);

        yield return new WaitForSeconds(m_BlueprintScreenFadeOutDelay);

        // An override scene still takes precedence over the upgrade room; credits are not checked
        // here.
        if (m_MissionData.m_OverrideEndLevelNextScene != default(EScene)) { 
            UnityScreenManagerGame.Instance.ChangeLevel(m_MissionData.m_OverrideEndLevelNextScene);
        }       
        else {
            UnityScreenManagerGame.Instance.ChangeLevel(EScene.KnightUpgradeRoom);
        }
    }

    /// <summary>
    /// Hides Next and every button and hit box. Both fade-out coroutines route through here.
    /// </summary>
    void FadeOutBlueprintScreen()
    {
        AudioManager.Instance.PlaySound(OUT_SFX);
        m_BlueprintResultScreenAnimator.SetTrigger(FADEOUT);

        m_NextButton.SetActive(false);
        m_ButtonParent.SetActive(false);
        m_WorldMapButton.SetActive(false);
        m_WorldMapButtonHitBox.SetActive(false);
        m_BigWorldMapButton.SetActive(false);
        m_BigWorldMapButtonHitBox.SetActive(false);
        m_KnightUpgradeButton.SetActive(false);
        m_KnightUpgardeButtonHitBox.SetActive(false);
    }

    public void OnContinueToNextRewardScreen()
    {
        AudioManager.Instance.PlaySound(BUTTON_SFX);
        // Hiding Next first keeps a second press from starting BlueprintScreenFlow again.
        m_NextButton.SetActive(false);
        StartCoroutine(BlueprintScreenFlow());
    }

    /// <summary>
    /// Runs as the save callback at the end of HideMemoryBitsOnReachZero, so buttons appear only
    /// after the game is saved. The parent is turned on last, after its children are set.
    /// </summary>
    void DisplayButtons()
    {
        if (m_UseBigWorldMapButton) {
            m_BigWorldMapButton.SetActive(true);
            m_BigWorldMapButtonHitBox.SetActive(true);
        }

        if (m_UseWorldMapButton) {
            m_WorldMapButton.SetActive(true);
            m_WorldMapButtonHitBox.SetActive(true);
        }

        if ( m_UseKnightUpgradeButton ) {
            m_KnightUpgradeButton.SetActive(true);
            m_KnightUpgardeButtonHitBox.SetActive(true);
        }

        m_ButtonParent.SetActive(true);
    }

    void DisplayBluerpintRewards()
    {
        // Only slots flagged by WinBlueprints are revealed; the others are left as they are.
        for( int i = 0; i < m_blueprints.Length; ++i)
        {                
            if ( m_blueprints[i].m_IsActive){
                m_blueprints[i].m_BlueprintUIGO.SetActive(true);
            }           
        }
    }

    void Setup()
    {
        // SetupBools must run before SetupButtons, which reads m_UseKnightUpgradeButton after only
        // ever setting it to true. SetupGameObjects runs last to hide both panels and the buttons
        // until the flow shows them.
        SetupBools();
        SetupMerloc();
        SetupLootCounters();
        SetupLevelLabels();
        SetupExperienceProgressBar();
        SetupBlueprintReward();
        SetupButtons();
        SetupGameObjects();
    }

    void SetupBools()
    {
        m_UseBigWorldMapButton = false;
        m_UseWorldMapButton = false;
        m_UseKnightUpgradeButton = false;
    }

    void SetupGameObjects()
    {
        m_ExperienceResultScreenAnimator.gameObject.SetActive(false);
        m_BlueprintResultScreenAnimator.gameObject.SetActive(false);

        m_NextButton.SetActive(false);
        m_ButtonParent.SetActive(false);
        m_WorldMapButton.SetActive(false);
        m_BigWorldMapButton.SetActive(false);
        m_KnightUpgradeButton.SetActive(false);
    }

    void SetupMerloc()
    {
        // FindWithTag returns an active object with the tag, or null, so the hide only happens
        // when one is in the scene.
        GameObject merloc = GameObject.FindWithTag(MERLOCTAG);

        if (merloc != null) {
            merloc.SetActive(false);
        }
    }

    void SetupBlueprintReward()
    {        
        // On the first completion the first-time loot tables are rolled, falling back to the
        // regular tables only when the first-time list is null or empty. Later completions use the
        // regular tables.
        if (!MonoSingleton<ProgressionManager>.Instance.IsMissionCompletedMoreThanOnce(m_MissionData.Id))
        {
            if (!WinBlueprints(m_MissionData.m_FirstTimeLootTableList)) {
                WinBlueprints(m_MissionData.m_LootTableList);
            }
        }
        else {
            WinBlueprints(m_MissionData.m_LootTableList);
        } 

        if(TutorialManager.Instance.IsTutorialActive && TutorialManager.Instance.GetCurrentSubStep() == ETutorialStep.TutorialMission7){
			m_MissionData.m_OverrideBlueprintWinChance = 0.0f;
		}               
    }

    bool WinBlueprints(List<RData> aLootTableList)
    {
        // Returns false only for a null or empty list. A non-empty list returns true even when
        // every roll gives no blueprint, so no fallback happens then.
        if (aLootTableList == null) {
            return false;
        }

        if (aLootTableList.Count == 0) {
            return false;
        }

        // Slot i rolls table i. With three slots and two tables, slots 0 and 1 are rolled and slot
        // 2 is left as it was; tables past the slot count are ignored.
        for (int i = 0; i < m_blueprints.Length; ++i)
        {                                
            if (i < aLootTableList.Count){
                Blueprint blueprintReward = LootManager.Instance.ResultScreenBlueprintReward(aLootTableList[i].target as LootTable, m_MissionData.BattleType, m_MissionData.m_OverrideBlueprintWinChance);
                
                // A null reward leaves the slot's flag and sprites unchanged.
                if(blueprintReward == null) {
                    continue;   
                }

                // Sprites load from Resources under BLUEPRINTIMAGEPATH plus the reward's sprite
                // names.
                m_blueprints[i].m_IsActive = true; 
                m_blueprints[i].m_BlueprintSprite.sprite = Resources.Load<Sprite>(BLUEPRINTIMAGEPATH + blueprintReward.m_SpriteName);
                m_blueprints[i].m_BluprintFlashSprite.sprite = Resources.Load<Sprite>(BLUEPRINTIMAGEPATH + blueprintReward.m_FlashSpriteName);              
            }           
        }

        return true;
    }

    void SetupLevelLabels()
    {        
        m_NexoTeamLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(LOC_TEAM_NAME);
        m_LevelTextLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(LOCLEVEL);
        // Shows the level before this mission's XP; AddExperience rewrites it on a level-up.
        m_LevelNumberLabel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();
        m_MissionLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(LOC_MISSION);
        m_CompleteLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(LOC_COMPLETE);
        m_RewardLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(LOC_REWARD);
        m_TotalLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(LOC_TOTAL);
        m_LevelUpLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(LOC_LEVELUP);
    }

    void SetupLootCounters()
    {
        m_MemoryBitsBank.Init();
        
        m_ExperienceGained.Init(BOOP_SFX);
        m_MemoryBitsGained.Init(BOOP_SFX);
        
        m_LootEarned = CombatManager.Instance.EarnedMemoryBits;
        // A positive fixed EndBattleXP in the mission data wins; zero or less falls back to
        // CalculateEndBattleXP.
        m_ExperienceToAdd = m_MissionData.EndBattleXP > 0 ? m_MissionData.EndBattleXP : CalculateEndBattleXP(m_MissionData.BattleType);

        // The bank starts from the wallet before the end reward.
        m_MemoryBitsBank.SetLoot(InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
        if (m_MissionData.EndBattleLoot > 0) {
             // Both branches credit the wallet now. The returned amount is added to the in-battle
             // memory bits for display only.
             m_LootEarned += LootManager.Instance.AddMemoryBitsToWalletAndSave(m_MissionData.EndBattleLoot, EEconomyEventLocation.EndBattleMissionData, false);
        } else {
             m_LootEarned += LootManager.Instance.EndMissionChestReward(m_MissionData.BattleType, false);
        }

        // Both counters start at the full gain and are counted down to zero by AddExperience and
        // AddMemoryBitToInventory, which the hide coroutines wait for.
        m_ExperienceGained.SetLoot(m_ExperienceToAdd);
        m_MemoryBitsGained.SetLoot(m_LootEarned);
    }

    void SetupExperienceProgressBar()
    {
        // Sets the bar to the current fill with no extra XP and no animation, so AddExperience
        // animates from there.
        StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(0), EProgressAnim.NoAnim));       
    }

    void SetupButtons()
    {
        // The upgrade button needs every equipment slot, skipping the Count entry, to pass
        // CanUpdateEquipment for the Clay knight; one failing slot stops the search.
        bool useKnightUpgradeButton = true;

        EBlueprintEquipmentSlotType[] slotTypes = (EBlueprintEquipmentSlotType[])System.Enum.GetValues(typeof(EBlueprintEquipmentSlotType));
        foreach ( EBlueprintEquipmentSlotType slotType in slotTypes){
            if(slotType != EBlueprintEquipmentSlotType.Count && !MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.CanUpdateEquipment(slotType, EKnightType.Clay)) {
                useKnightUpgradeButton = false;
                break;
            }
        }

        // The upgrade button is never shown while a tutorial is active.
        if(useKnightUpgradeButton && !TutorialManager.Instance.IsTutorialActive){
            m_UseKnightUpgradeButton = true;
        }
        
        // Either the small world map button sits beside the upgrade button, or the big world map
        // button is shown alone.
        if ( m_UseKnightUpgradeButton ) {
            m_UseWorldMapButton = true;
            m_UseBigWorldMapButton = false;
        }
        else {
            m_UseWorldMapButton = false;
            m_UseBigWorldMapButton = true;                
        }
        
        // Credits or an override scene force the big world map button alone, whatever was chosen
        // above.
        if ( m_MissionData.m_RollCredits || 
             m_MissionData.m_OverrideEndLevelNextScene != default(EScene) ) { 
            
            m_UseKnightUpgradeButton = false;    
            m_UseWorldMapButton = false;
            m_UseBigWorldMapButton = true;
        }
    }

    void AddMemoryBitToInventory()
    {
        // The gained counter counts down and the bank counts up by the same total, which is
        // display only.
        m_MemoryBitsGained.RemoveLoot(m_LootEarned);
        
        StartCoroutine(HideMemoryBitsOnReachZero());

        m_MemoryBitsBank.AddLoot(m_LootEarned);
        // Only the in-battle bits are credited here; the end reward part of m_LootEarned was
        // credited in SetupLootCounters.
        LootManager.Instance.AddMemoryBitsToWalletAndSave(CombatManager.Instance.EarnedMemoryBits, EEconomyEventLocation.LootInsideBattle, false);
    }

    IEnumerator HideMemoryBitsOnReachZero()
    {
        // Polls once a frame until the gained counter shows zero.
        while (m_MemoryBitsGained.DisplayedLoot != 0) {
            yield return null;
        }
        
        m_MemoryBitRewardIcon.SetActive(false);
        m_BlueprintResultScreenAnimator.SetTrigger(REWARDMEMORYBITS);
        
        yield return new WaitForSeconds(m_FlashSFXDelay);
        AudioManager.Instance.PlaySound(FLASH_SFX);
        // DisplayButtons is passed as the save callback, so the buttons wait for the save.
        SaveManager.Instance.SaveGameData(DisplayButtons);
    }

    IEnumerator AddExperience()     
    {
        // The counter countdown and the icon hide run alongside the bar animation; only the bar is
        // waited on.
        m_ExperienceGained.RemoveLoot(m_ExperienceToAdd);       
        StartCoroutine(HideExperienceOnReachZero());
        // Animates to the fill the level manager gives for the current XP plus the gain. The XP
        // itself is committed by AddEarnedXp below.
        yield return StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(m_ExperienceToAdd)));
        
        // At max level no XP is added and the bar keeps the animated fill.
        if (!MonoSingleton<CharacterLevelManager>.Instance.IsMaxCharacterLevel)
        {           
            // A true result marks a level-up. The label is updated, then the bar snaps to empty
            // and animates to the new level's fill without being waited on.
            if (MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(m_ExperienceToAdd))
            {
                AudioManager.Instance.PlaySound(LEVEL_SFX);
                m_ExperienceResultScreenAnimator.SetTrigger(LEVELUP);
                m_LevelNumberLabel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();
                yield return StartCoroutine(m_ExperienceBar.SetProgressBar(0.0f, EProgressAnim.NoAnim));    
                StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(0)));
            }  
        } 
    }

    IEnumerator HideExperienceOnReachZero()
    {
        while (m_ExperienceGained.DisplayedLoot != 0) {
            yield return null;
        }

        m_ExperienceIcon.SetActive(false);
        m_ExperienceLabel.SetActive(false);
    }

    /// <summary>
    /// Gives a share of the XP between the current and next level. With 1000 and 1500 required and
    /// a multiplier of 0.2, (1500 - 1000) * 0.2 = 100. Battle types not listed keep multiplier 0
    /// and give 0, and the cast drops any fraction.
    /// </summary>
    int CalculateEndBattleXP(EBattleType aBattleType)
    {
        int returnAmount = 0;

        int currentLevelXPReq = MonoSingleton<CharacterLevelManager>.Instance.GetLevelXPRequired(MonoSingleton<CharacterLevelManager>.Instance.CharacterLevelIndex);
        int nextLevelXpReq = MonoSingleton<CharacterLevelManager>.Instance.GetLevelXPRequired(MonoSingleton<CharacterLevelManager>.Instance.CharacterLevelIndex + 1);
        float multiplier = 0;

        XPGainForMission xpGain = MonoSingleton<CharacterLevelManager>.Instance.GetXPGainForMission(MonoSingleton<CharacterLevelManager>.Instance.CharacterLevelIndex);

        switch (aBattleType)
        {
            case EBattleType.BOSS:
                multiplier = xpGain.BossMissionXPGain;
                break;
            case EBattleType.DAILY:
                multiplier = xpGain.DailyMissionXPGain; ;
                break;
            case EBattleType.EASY:
                multiplier = xpGain.EasyMissionXPGain;
                break;
            case EBattleType.HARD:
                multiplier = xpGain.HardMissionXPGain;
                break;
            case EBattleType.REGULAR:
                multiplier = xpGain.RegularMissionXPGain;
                break;
        }

        returnAmount = (int)((nextLevelXpReq - currentLevelXPReq) * multiplier);

        return returnAmount;
    }
} //CombatResultScreenWin


/// <summary>
/// One blueprint slot set up in the inspector. WinBlueprints sets its flag and sprites, and
/// DisplayBluerpintRewards shows its object when the flag is set.
/// </summary>
[System.Serializable]
public class UiBlueprint
{
	public GameObject m_BlueprintUIGO;
	public bool m_IsActive;
	public UnityEngine.UI.Image m_BlueprintSprite;
	public UnityEngine.UI.Image m_BluprintFlashSprite;
}
