/*
 * Tutorial step that, when more than three powers are unlocked, waits for the power selector
 * screen to load and completes when its continue button is clicked. With three or fewer unlocked
 * powers it uses the base click handling. The mission data it reports is taken lazily from
 * m_MissionDataRData.
 */
using FrimaEngine;

public class WaitStartMissionTutorialStep : ScreenTutorialStep
{
    private PowerSelectorCollection m_PowerSelector;
    public RData m_MissionDataRData;
    private MissionData m_MissionData;

    public void PrepareFromBattleTutorialStepRestart()
    {   
        // Removing before adding keeps a single subscription even when this is called repeatedly.
        ScreenManager.OnScreenLoaded -= OnPowerSelectorScreenLoaded;
        ScreenManager.OnScreenLoaded += OnPowerSelectorScreenLoaded;
    }

    override protected void OnTutorialButtonClick()
    {
        // Example: with 4 unlocked powers the selector path is taken; with 3 the base handler
        // runs.
        if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount > 3)
        { 
            ScreenManager.OnScreenLoaded -= OnPowerSelectorScreenLoaded;
            ScreenManager.OnScreenLoaded += OnPowerSelectorScreenLoaded;
        }
        else
        {
            base.OnTutorialButtonClick();
        }        
    }

    private void OnPowerSelectorScreenLoaded(RData aScreenData, UIScreen aScreen)
    {
        // Other screens are ignored, and the handler stays subscribed until a
        // PowerSelectorCollection loads.
        if (aScreen is PowerSelectorCollection)
        {
            ScreenManager.OnScreenLoaded -= OnPowerSelectorScreenLoaded;
            m_PowerSelector = aScreen as PowerSelectorCollection;
            m_PowerSelector.OnContinueClick += OnBattleLaunch;
        }
    }

    private void OnBattleLaunch()
    {
        m_PowerSelector.OnContinueClick -= OnBattleLaunch;

        ValidateCompletion();
    }

    public override MissionData GetCurrentMissionData()
    {
        // The cast result is cached. A target that is not MissionData gives null, so the cast is
        // tried again on the next call.
        if (m_MissionData == null)
        {
            m_MissionData = m_MissionDataRData.target as MissionData;
        }

        return m_MissionData;
    }
}
