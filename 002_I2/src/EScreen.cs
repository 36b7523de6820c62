using UnityEngine;

/// <summary>
/// Explicit values pin later members; 7, 12, 27, 35, 38 and 54 have no member. FadeTransition = 0
/// is the zero default.
/// </summary>
public enum EScreen
{
    /// <summary>
    /// Transition screen between two other screens.
    /// </summary>
    FadeTransition,
    /// <summary>
    /// Splash screen to temporary hold the place while the game loader engine set up.
    /// </summary>
    SplashScreen,
    /// <summary>
    /// Loading screen that hold place while the scenes loaded.
    /// </summary>
    Loading,
    /// <summary>
    /// Health bar of all playable character/monster.
    /// </summary>
    CombatHUD,

    ///<summary>
    /// To Fade in/out a black line screen.
    /// </summary>
    GameFader,

    ShieldScanUI,

    ///<summary>
    /// Show character and information
    /// </summary>
    WorldMapHUD,

    /// <summary>
    /// Pinned to 8; WorldMapHUD is 6, so 7 is unnamed.
    /// </summary>
    Dialog = 8,
    CombatResultScreenLose,
    MissionBriefing,
    FightLoading,
    /// <summary>
    /// Pinned to 13, leaving 12 unnamed after FightLoading (11).
    /// </summary>
    PowerSelectorCollection = 13,
    KnightSelectorScreen,

    MainMenu,
    CombatResultScreenWin,
    PauseScreen,
    KeyCodeConfirmation,
    PowerCollectionScreen,
    CombatDamageFX,
    CheatScreen,
    KnightEquipmentScreen,
    RequirementPopup,

    GarageScreen,
    GarageInteractionScreen,
    GameBlocker,
    /// <summary>
    /// Pinned to 28; GameBlocker is 26, so 27 is unnamed.
    /// </summary>
    LevelUpScreen = 28,
    IPHub,
    IPHubVideo,
    IPHubNews,
    CombatIntro,
    TutorialArrow,
    GameVersion,
    EncyclopediaScreen = 36,
    ZoneRequirementKnight,
    ChargeAttackTutorialPopup = 39,
    FriendScanScreen,
    CreditScreen,
    OptionsScreen,
    PlainShieldScan,
    VideoPowerScanScreen,
    Preloader,
    DebugConsole,
    LanguagesScreen,
    GameplayClickablePanel,
    DebugSpawnMonster,
    LeaderboardPopup,
    RewardPopup,
    ZoneRequirementVehicle,
    DailyBonusPopup,
    /// <summary>
    /// Pinned to 55; DailyBonusPopup is 53, so 54 is unnamed.
    /// </summary>
    ShieldScanHelpPopup = 55,
    FlamaWarningScreen,
    WorldMinimap,
    FpsCounterOverlay,
    MissionConfirm,
    NexoChargePopup,
    SwitchKnightTutorial,
    MissionRequirement,
    FrimaLogo,
    LegoId,
    MissionCompletedConfirm,
    TouchpointConfirm,
    ComingSoon,
    /// <summary>
    /// The last member is 68; adding after it shifts no existing value.
    /// </summary>
    NexoChargeLevel,
}
