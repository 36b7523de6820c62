/*
 * Tracks which powers are unlocked, each one's star level, and a scan energy pool that refills
 * over time. Init unlocks every power with a non-empty EPowerMap entry, gives each a zero-star
 * PowerProgression and sets energy to the default. ScanPower spends energy to unlock a power or
 * add a star to it. When energy is short, it opens one of two charge popups, whose loading flags
 * stop duplicate loads. Energy recharges lazily: each ScanEnergy read credits the time since
 * m_LastEnergyCheck at per-unit rates, up to a cap taken from the team level, and RestoreData
 * seeds both values from a save.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;
using FrimaTools;
using I2.Loc;

[Serializable]
public class PowerProgressionManager
{
    public PowerEnhancesData DamageStatsEnhances;
    public PowerEnhancesData DurationStatsEnhances;
    public PowerEnhancesData RechargeRateEnhances;
    public PowerEnhancesData EffectEnhances;

    [Tooltip("Default starting energy.")]
    public float m_DefaultEnergy;

    /// <summary>
    /// Indexed by the whole energy units already held, with indices past the end reusing the last
    /// entry. With {5, 10}, the first unit charges at 5 minutes and every later unit at 10.
    /// </summary>
    [Tooltip("How quick the energy refills, based on how many units are already full (in minutes/unit).")]
    public int[] m_EnergyChargingRates;

    /// <summary>
    /// Indexed by the power's star count, clamped to the last entry. Entry 0 is also the price for
    /// locked and bonus powers, and ScanPower reads it unconditionally, so the array needs at least
    /// one entry.
    /// </summary>
    [Tooltip("How much a scan costs, based on the scanned power's current level.")]
    public int[] m_PowerUpgradeCosts;

    /// <summary>
    /// Must be sorted by ascending m_KnightLevel, because ScanEnergyMax stops at the first entry
    /// whose level is above the team level.
    /// </summary>
    [Tooltip("The maximum energy capacity, based on the knight's level.")]
    public MaxEnergyPerKnightLevel[] m_MaxEnergyPerKnightLevel;

    /// <summary>
    /// True while ShowNexoChargeLevelPopup is loading its screen, so ScanPower doesn't start a
    /// second load in that window.
    /// </summary>
    private bool m_IsLevelPopupLoading = false;

    /// <summary>
    /// True while ShowNexoChargePopup is loading its screen, for the same reason.
    /// </summary>
    private bool m_IsChargePopupLoading = false;

    /// <summary>
    /// Stored energy before recharge is credited, possibly holding a fraction of a unit. Read it
    /// through ScanEnergy to get the current value.
    /// </summary>
    private float m_ScanEnergy;

    /// <summary>
    /// Time up to which recharge has been credited. It moves on every ScanEnergy set and on each
    /// recharge pass longer than 250 ms.
    /// </summary>
    private DateTime m_LastEnergyCheck;

    public bool m_DebugPowerButtonActivate;

    /// <summary>
    /// Treated as the full star total when ProgressionManager turns ComputeStarCount into a
    /// percentage.
    /// </summary>
    public int StarsTotalCount = 1076;

    /// <summary>
    /// Upper bound for StarCount. LevelUpPower clamps to it, and ScanPower refuses a rescan once a
    /// power has reached it.
    /// </summary>
    [Tooltip("Maximum power upgrades")]
    public int m_MaxPowerUpgrade = 5;

    /// <summary>
    /// One entry per unlocked power. AddPowerProgression throws on a key that is already present.
    /// </summary>
    private Dictionary<EPower, PowerProgression> mPowerProgression = new Dictionary<EPower, PowerProgression>();

    private List<EPower> mUnlockedPowers = new List<EPower>();

    public event Action OnScanPowerSuccessfull;

    /// <summary>
    /// Receives the number of whole units crossed during one recharge pass.
    /// </summary>
    public event Action<int> OnNewEnergyUnit;

    /// <summary>
    /// Receives the drop in energy as a positive amount whenever ScanEnergy is set lower.
    /// </summary>
    public event Action<float> OnEnergySpent;

    /// <summary>
    /// Within this class it is only ever set, to true, on ScanPower's error-popup path.
    /// </summary>
    public bool IsPopupPoppedUp { get; set; }

    public int UnlockedPowerCount
    {
        get
        {
            return mUnlockedPowers.Count;
        }
    }

    public ReadOnlyCollection<EPower> UnlockedPower
    {
        get
        {
            return mUnlockedPowers.AsReadOnly();
        }
    }

    public FrimaTools.ReadOnlyDictionary<EPower, PowerProgression> AvailablePowerProgresionByEPower
    {
        get
        {
            return new FrimaTools.ReadOnlyDictionary<EPower, PowerProgression>(mPowerProgression);
        }
    }

    /// <summary>
    /// Expects empty collections: a second call would add duplicate powers, and AddPowerProgression
    /// would throw on the repeated key.
    /// </summary>
    public void Init()
    {
        foreach (EPower lEPower in System.Enum.GetValues(typeof(EPower)))
        {
            if (RData.IsNullOrEmpty(EPowerMap.GetValue(lEPower)))
            {
                continue;
            }

            mUnlockedPowers.Add(lEPower);
        }


        m_IsChargePopupLoading = false;
        m_IsLevelPopupLoading = false;
        // Goes through the property, so the value is capped by the team level's ScanEnergyMax at
        // this moment and the recharge timestamp starts now.
        ScanEnergy = m_DefaultEnergy;

        foreach (EPower lKey in mUnlockedPowers)
        {
            AddPowerProgression(lKey);
        }
    }

    /// <summary>
    /// Returns null for any power without a progression entry.
    /// </summary>
    public PowerProgression GetProgression(EPower aPower)
    {
        PowerProgression lProgression = null;
        if (!mPowerProgression.TryGetValue(aPower, out lProgression))
        {
            return null;
        }

        return lProgression;
    }

    /// <summary>
    /// A scan either unlocks a locked power or adds a star to an unlocked one, and costs energy
    /// unless aFreeScan is set. The success flag reaches aCallback directly, through the error info
    /// popup, or through the charge popup screen when energy is short.
    /// </summary>
    public void ScanPower(EPower aPowerID, int aPowerLevel = 0, Action<bool> aCallback = null, bool aFreeScan = false)
    {
        bool lScanSuccessful = false;
        string lErrorMessage = string.Empty;
        // Default price. Only non-bonus powers that have a progression are priced by star count.
        float lRequiredEnergy = m_PowerUpgradeCosts[0];
        bool lIsPowerUnlocked = IsPowerUnlocked(aPowerID);
        PowerData lPowerData = PowerUtil.GetPowerData(aPowerID);
        PowerProgression lPowerProgression = GetProgression(aPowerID);
        if (PowerUtil.IsPowerReleased(aPowerID))
        {
            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs (MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction
                + " power released: "
                + aPowerID.ToString());

            if (lPowerData.PreScanCheck())
            {
                // Proceeds for a locked power or one below the star cap. An unlocked power with no
                // progression falls to the MAX_POWER message.
                if (!lIsPowerUnlocked || (lPowerProgression != null && lPowerProgression.StarCount < m_MaxPowerUpgrade))
                {
                    if (!(lPowerData is BonusPowerData) && lPowerProgression != null)
                    {
                        // With costs {1, 2, 3}, StarCount 1 costs 2, and StarCount 4 clamps to
                        // index 2 and costs 3.
                        lRequiredEnergy = m_PowerUpgradeCosts[Math.Min(lPowerProgression.StarCount, m_PowerUpgradeCosts.Length - 1)];
                    }

                    // Reading ScanEnergy credits elapsed recharge before the comparison.
                    if (ScanEnergy >= lRequiredEnergy)
                    {
                        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs (MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction
                            + " Scan energy available");

                        if (!aFreeScan)
                        {
                            // A free scan still needs the energy to be available; nothing is
                            // deducted.
                            ScanEnergy -= lRequiredEnergy;
                        }

                        MonoSingleton<ProgressionManager>.Instance.ResetDailyBonusTimer();

                        if (!(lPowerData is BonusPowerData))
                        {
                            if (lIsPowerUnlocked)
                            {
                                // Using the current star count as the minimum keeps the level from
                                // dropping. StarCount 1 with aPowerLevel 3 gives Clamp(2, 3, 5) =
                                // 3.
                                RescanPower(aPowerID, Math.Max(lPowerProgression.StarCount, aPowerLevel));
                            }
                            else
                            {
                                // With aPowerLevel 0 the new power stays at zero stars; with 2 it
                                // becomes Clamp(1, 2, 5) = 2.
                                UnlockPower(aPowerID, aPowerLevel);
                            }
                        }

                        // Bonus powers get here with no unlock or star change; only the energy
                        // cost and the daily bonus reset apply to them.
                        lScanSuccessful = true;
                    }
                    else
                    {
                        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs (MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction
                            + " Scan energy missing "
                            + (lRequiredEnergy - ScanEnergy).ToString());

						// Energy never exceeds ScanEnergyMax, so a cost above it can't be met by
						// waiting, and the level popup is shown instead of the charge popup.
						if (lRequiredEnergy > ScanEnergyMax)
						{
                            // If the screen is already shown or is still loading, nothing starts
                            // and aCallback is not invoked on this path.
                            if (FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.NexoChargeLevel].m_Screen) == null
                                && !m_IsLevelPopupLoading)
                            {
                                MonoSingleton<CoroutineManager>.Instance.StopCoroutine(ShowNexoChargeLevelPopup(() => { if (aCallback != null) aCallback(lScanSuccessful); }));
                                MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShowNexoChargeLevelPopup(() => { if (aCallback != null) aCallback(lScanSuccessful); }));
                            }
                        }
                        else if (
                            FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value [EScreen.NexoChargePopup].m_Screen) == null
                            && !m_IsChargePopupLoading)
                        {
                            // The lambda captures lScanSuccessful, which is still false here.
                            MonoSingleton<CoroutineManager>.Instance.StopCoroutine(ShowNexoChargePopup(aPowerID, aPowerLevel, lRequiredEnergy, () => { if (aCallback != null) aCallback(lScanSuccessful); }));
                            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShowNexoChargePopup(aPowerID, aPowerLevel, lRequiredEnergy, () => { if (aCallback != null) aCallback(lScanSuccessful); }));
                        }
                        
                        // Returning here skips the success event and the shared callback code
                        // below; aCallback is only handed to the popup screen.
                        return;
                    }
                }
                else
                {
                    lErrorMessage = LocalizationManager.GetTermTranslation("Scanning/MAX_POWER");
                }
            }
        }
        else
        {
            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs (MonoSingleton<CrittercismManager>.Instance.m_ScanPowerTransaction
                + " power not released: "
                + aPowerID.ToString());
                
            lErrorMessage = LocalizationManager.GetTermTranslation("Scanning/UNRELEASED_POWER");
        }

        // trigger on scan power successfull call back
        if (lScanSuccessful && OnScanPowerSuccessfull != null)
        {
            OnScanPowerSuccessfull();
        }

        // A message is only set in the unreleased and max-level cases. In those cases the callback
        // is passed to the info popup instead of being called here.
        if (string.IsNullOrEmpty(lErrorMessage))
        {
            if (aCallback != null)
            {
                aCallback(lScanSuccessful);
            }
        }
        else
        {
            IsPopupPoppedUp = true;
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(LocalizationManager.GetTermTranslation("Scanning/TITLE_ERROR"), lErrorMessage, () =>
            {
                if (aCallback != null)
                {
                    aCallback(lScanSuccessful);
                }
            });
        }
    }

    private System.Collections.IEnumerator ShowNexoChargePopup(
        EPower aPowerID,
        int aPowerLevel,
        float aPowerUpgradeCost,
        Action aCallback )
    {
        // Cleared only after the screen load coroutine finishes; ScanPower checks it before
        // starting another load.
        m_IsChargePopupLoading = true;

        Coroutine<UIScreen> lScreenLoad =
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen (
                EScreen.NexoChargePopup,
                new object[] { aPowerID, aPowerLevel, aPowerUpgradeCost, aCallback });

        yield return lScreenLoad.coroutine;

        m_IsChargePopupLoading = false;
    }

    private System.Collections.IEnumerator ShowNexoChargeLevelPopup(Action aCallback)
    {
        // Same guard as in ShowNexoChargePopup, for the level popup.
        m_IsLevelPopupLoading = true;

        Coroutine<UIScreen> lScreenLoad =
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen (
                EScreen.NexoChargeLevel,
                new object[] { aCallback });

        yield return lScreenLoad.coroutine;

        m_IsLevelPopupLoading = false;
    }

    /// <summary>
    /// Does nothing for a power without a progression; otherwise adds one star, raised to at least
    /// aMinimumLevel.
    /// </summary>
    public void RescanPower(EPower aPower, int aMinimumLevel = 0)
    {
        PowerProgression lProgression = null;
        if (mPowerProgression.TryGetValue(aPower, out lProgression))
        {
            LevelUpPower(lProgression, aMinimumLevel);
        }
    }

    public void UnlockPower(EPower aPower, int aMinimumLevel = 0)
    {
        // Unreleased powers are ignored entirely.
        if (PowerUtil.IsPowerReleased(aPower))
        {
            bool lIsNewPower = false;
            if (!mUnlockedPowers.Contains(aPower))
            {
                mUnlockedPowers.Add(aPower);
                lIsNewPower = true;
            }

            // A new power gets a zero-star progression. For an existing power, aMinimumLevel 0
            // leaves the star count unchanged.
            PowerProgression lPowerProgression = lIsNewPower ? AddPowerProgression(aPower) : GetProgression(aPower);
            if (aMinimumLevel > 0)
            {
                LevelUpPower(lPowerProgression, aMinimumLevel);
            }
        }
    }

    public bool IsPowerUnlocked(EPower aPower)
    {
        return mUnlockedPowers.IndexOf(aPower) != -1;
    }

    /// <summary>
    /// Adds the power progression.
    /// </summary>
    /// <returns>Power Progression created.</returns>
    /// <param name="aPower">A power.</param>
    private PowerProgression AddPowerProgression(EPower aPower)
    {
        PowerProgression lProgression = new PowerProgression();
        lProgression.Power = aPower;
        lProgression.StarCount = 0;

        // Dictionary.Add throws if the power already has an entry.
        mPowerProgression.Add(aPower, lProgression);

        return lProgression;
    }

    public void ClearProgression()
    {
        mUnlockedPowers.Clear();
        mPowerProgression.Clear();
        // The property cap and timestamp reset apply here, as in Init.
        ScanEnergy = m_DefaultEnergy;
    }

    /// <summary>
    /// Computes the star count.
    /// </summary>
    /// <returns>The total star count of all power levels.</returns>
    public int ComputeStarCount()
    {
        int lCount = 0;
        foreach (KeyValuePair<EPower, PowerProgression> pair in mPowerProgression)
        {
            lCount += pair.Value.StarCount;
        }

        return lCount;
    }

    /// <summary>
    /// Writes the count as given, without the m_MaxPowerUpgrade clamp. Powers without a progression
    /// are ignored.
    /// </summary>
    public void SetStarCount(EPower aPower, int aStarCount)
    {
        var lPowerProgr = GetProgression(aPower);
        if (lPowerProgr != null)
        {
            lPowerProgr.StarCount = aStarCount;
        }
    }

    /// <summary>
    /// Requires the power to have a progression, since the other overload dereferences it directly.
    /// </summary>
    private void LevelUpPower(EPower aPower, int aMinimumLevel = 0)
    {
        LevelUpPower(GetProgression(aPower), aMinimumLevel);
    }

    private void LevelUpPower(PowerProgression aProgression, int aMinimumLevel = 0)
    {
        // StarCount 5 with max 5 stays 5; StarCount 0 with minimum 3 becomes 3.
        aProgression.StarCount = Mathf.Clamp(aProgression.StarCount + 1, aMinimumLevel, m_MaxPowerUpgrade);
    }

    public float ScanEnergy
    {
        // Even a read changes state: it credits recharge and may fire OnNewEnergyUnit.
        get
        {
            RestoreEnergy();
            return m_ScanEnergy;
        }
        set
        {
            float lPrevious = m_ScanEnergy;
            // Writes above the cap are cut down to ScanEnergyMax, and recharge timing restarts
            // from now.
            m_ScanEnergy = Mathf.Min(value, ScanEnergyMax);
            m_LastEnergyCheck = UnbiasedTime.Instance.Now();
            
            // Only a decrease fires the event; 7 to 4 reports 3.
            if (lPrevious > m_ScanEnergy && OnEnergySpent != null)
            {
                OnEnergySpent(lPrevious - m_ScanEnergy);
            }
        }
    }

    /// <summary>
    /// With levels {1, 5, 10} and maxima {3, 5, 8}, team level 7 gives 5. Below the first entry's
    /// level the result is 0.
    /// </summary>
    public float ScanEnergyMax
    {
        get
        {
            int lLevel = MonoSingleton<ProgressionManager>.Instance.TeamLevel;
            float lResult = 0f;
            for (int i=0; i<m_MaxEnergyPerKnightLevel.Length && lLevel >= m_MaxEnergyPerKnightLevel[i].m_KnightLevel; i++)
            {
                lResult = m_MaxEnergyPerKnightLevel[i].m_MaxEnergy;
            }
            return lResult;
        }
    }

    /// <summary>
    /// Reads m_ScanEnergy directly without crediting recharge. Energy 2.25 with rate entry 10 at
    /// index 2 gives (3 - 2.25) * 10 = 7.5 minutes, and energy equal to an integer cap gives zero.
    /// </summary>
    public TimeSpan TimeUntilNextEnergyUnit
    {
        get
        {
            int lCurrentEnergyInt = Mathf.FloorToInt(m_ScanEnergy);
            float lNextEnergyAmount = Mathf.Min(lCurrentEnergyInt + 1, ScanEnergyMax);
            return TimeSpan.FromMinutes((lNextEnergyAmount - m_ScanEnergy) * m_EnergyChargingRates[Math.Min(lCurrentEnergyInt, m_EnergyChargingRates.Length-1)]);
        }
    }

    /// <summary>
    /// Adds a full unit's charge time for each whole unit from ceil(energy) up to aRequiredUnit -
    /// 1. Energy 1.5, rates {5, 10} and required 4 give 0.5 * 10 = 5, plus 10 for i = 2 and 10 for
    /// i = 3, so 25 minutes.
    /// </summary>
    public TimeSpan GetTimeUntilRequiredEnergyUnit(int aRequiredUnit)
    {
        TimeSpan lResult = TimeUntilNextEnergyUnit;
        for (int i = Mathf.CeilToInt(m_ScanEnergy); i < aRequiredUnit && i <= ScanEnergyMax; ++i)
        {
            lResult += TimeSpan.FromMinutes(m_EnergyChargingRates[Math.Min(i, m_EnergyChargingRates.Length-1)]);
        }
        return lResult;
    }

    /// <summary>
    /// Loads without firing events. The clamp uses the team level ProgressionManager holds at call
    /// time, and the next ScanEnergy read credits time since aLastEnergyCheck.
    /// </summary>
    public void RestoreData(float aEnergy, DateTime aLastEnergyCheck)
    {
        m_ScanEnergy = Mathf.Clamp(aEnergy, 0, ScanEnergyMax);
        m_LastEnergyCheck = aLastEnergyCheck;
    }

    private void RestoreEnergy()
    {
        if (m_ScanEnergy < ScanEnergyMax)
        {
            DateTime lCurrentTime = UnbiasedTime.Instance.Now();
            TimeSpan lElapsed = lCurrentTime - m_LastEnergyCheck;
            // Spans of 250 ms or less leave the timestamp in place, so they add up into the next
            // check.
            if (lElapsed.TotalMilliseconds > 250)
            {
                // Store first energy for comparison
                float lPreviousEnergy = m_ScanEnergy;
                int lPreviousEnergyInt = Mathf.FloorToInt(m_ScanEnergy);

                // One unit segment per pass, since each unit has its own rate. Energy 1.5, rates
                // {5, 10, 20} and 12 minutes elapsed: pass 1 fills 0.5 at rate 10 in 5 minutes,
                // and pass 2 fills 7 / 20 = 0.35 at rate 20, ending at 2.35.
                while (lElapsed.TotalMilliseconds > 0 && m_ScanEnergy < ScanEnergyMax)
                {
                    int lEnergyRate = m_EnergyChargingRates[Math.Min(lPreviousEnergyInt, m_EnergyChargingRates.Length - 1)];
                    // Capping at the gap to the next whole unit makes a rate change take effect
                    // exactly at unit boundaries.
                    float lMissingForNextEnergy = Mathf.Min(lPreviousEnergyInt + 1 - m_ScanEnergy, 1f);
                    float lEnergyRestored = Mathf.Min(lMissingForNextEnergy, (float)lElapsed.TotalMinutes / (float)lEnergyRate);
                    m_ScanEnergy += lEnergyRestored;
                    lElapsed -= TimeSpan.FromMinutes(lEnergyRestored * lEnergyRate);
                    lPreviousEnergyInt++;
                }

                // Time left over after reaching the cap is dropped, because the timestamp moves to
                // now.
                m_LastEnergyCheck = lCurrentTime;

                // Counts whole-unit boundaries crossed: 1.5 to 2.35 reports 1, and 1.5 to 1.9
                // reports nothing.
                int lGainedEnergyUnits = Mathf.FloorToInt(m_ScanEnergy) - Mathf.FloorToInt(lPreviousEnergy);
                if (lGainedEnergyUnits > 0 && OnNewEnergyUnit != null)
                {
                    OnNewEnergyUnit(lGainedEnergyUnits);
                }
            }
        }
    }
}
