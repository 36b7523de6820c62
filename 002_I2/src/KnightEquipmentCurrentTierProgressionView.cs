/*
 * Draws progress within the current tier as a filled bar, where fill = (Level − tier minimum) /
 * (tier maximum − tier minimum), with a divider at each level boundary. UpdateProgressionDisplay
 * measures the bar once, places the dividers, then sets the fill. An increase that is not marked
 * quiet is animated by a coroutine run on CoroutineManager, with a looping effect that follows the
 * fill edge; other changes apply at once. Any running animation and its effect are cancelled
 * before a new one starts and when this object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class KnightEquipmentCurrentTierProgressionView : MonoBehaviour
{
    public GameObject LevelSeperatorBar;
    public ImageIgloo ProgressBar;

    private int mCurrentTierLevelCount;
    private List<GameObject> LevelSeperatorList = new List<GameObject>();
    /// <summary>
    /// The bar width is read on the first update only, so later layout changes to the bar are not
    /// picked up.
    /// </summary>
    private float mBarMaxWith;
    private bool IsFirstUpdate = true;
    private PlayingFX mBarIncreaseFX;
    private Coroutine m_UpgradeBarSizeCoroutine;

    private void OnDestroy()
    {
        // Returns the looping effect to its pool and stops the animation, so it does not keep
        // driving this destroyed bar.
        if (mBarIncreaseFX != null)
        {
            mBarIncreaseFX.AddToPool();
            mBarIncreaseFX = null;
            if (m_UpgradeBarSizeCoroutine != null)
            {
                MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_UpgradeBarSizeCoroutine);
                m_UpgradeBarSizeCoroutine = null;
            }
        }
    }

    public void UpdateProgressionDisplay(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate)
    {
        if (IsFirstUpdate)
        {
            IsFirstUpdate = false;
            mBarMaxWith = ProgressBar.rectTransform.rect.width;
        }

        // Number of levels in the tier; a minimum of 5 and a maximum of 9 give 4.
        mCurrentTierLevelCount = aProgressionData.CurrentTierMaxLevel - aProgressionData.CurrentTierMinLevel;

        SetupLevelDividers(aProgressionData);
        SetBarSize(aProgressionData, aQuietImmediateUpdate);
    }

    private void SetupLevelDividers(KnightEquipmentProgressionData aProgressionData)
    {
        // Dividers sit at whole-pixel multiples of one level's width. A 300-wide bar with 4 levels
        // gets dividers at 75, 150 and 225.
        int levelStep = Mathf.FloorToInt(mBarMaxWith / mCurrentTierLevelCount);
        for (int i = 1; i < mCurrentTierLevelCount; i++)
        {
            if (i - 1 < LevelSeperatorList.Count)
            {
                // Reuse separators already created
                LevelSeperatorList[i - 1].SetActive(true);
                LevelSeperatorList[i - 1].GetComponent<RectTransform>().anchoredPosition = new Vector2(levelStep * i, LevelSeperatorBar.GetComponent<RectTransform>().anchoredPosition.y);
            }
            else
            {
                // Create new separators
                GameObject LevelDivider = (GameObject)Instantiate(LevelSeperatorBar);
                LevelSeperatorList.Add(LevelDivider);
                // SetParent keeps world scale by default, which is why the scale is reset to one
                // below.
                LevelDivider.transform.SetParent(LevelSeperatorBar.transform.parent);
                LevelDivider.SetActive(true);
                RectTransform divider = LevelDivider.GetComponent<RectTransform>();
                divider.localScale = Vector3.one;
                divider.anchoredPosition = new Vector2(levelStep * i, LevelSeperatorBar.GetComponent<RectTransform>().anchoredPosition.y);
            }
        }
        // Hide separators left over from a tier with more levels
        for (int i = Mathf.Max(mCurrentTierLevelCount - 1, 0); i < LevelSeperatorList.Count; i++)
        {
            // Only count−1 dividers are in use. If a 6-level tier left 5 clones, a 4-level tier
            // hides clones 3 and 4.
            LevelSeperatorList[i].SetActive(false);
        }
    }
                  
    private void SetBarSize(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate)
    {
        // Target fill minus the current fill; a positive value means the level went up.
        float progressDelta = (float)(aProgressionData.Level - aProgressionData.CurrentTierMinLevel) / (float)mCurrentTierLevelCount - ProgressBar.fillAmount;
        if (progressDelta > 0f && !aQuietImmediateUpdate)
        {
            if (mBarIncreaseFX != null)
            {
                mBarIncreaseFX.AddToPool();
                mBarIncreaseFX = null;
                if (m_UpgradeBarSizeCoroutine != null)
                {
                    MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_UpgradeBarSizeCoroutine);
                    m_UpgradeBarSizeCoroutine = null;
                }

            }
            if (gameObject.activeSelf)
            {
                m_UpgradeBarSizeCoroutine = MonoSingleton<CoroutineManager>.Instance.StartCoroutine(UpdateBarSize(aProgressionData));
            }
        }
        else
        {
            float currentTierStep = aProgressionData.Level - aProgressionData.CurrentTierMinLevel;
            // Level 7 in a tier starting at 5 with 4 levels gives a fill of 0.5.
            ProgressBar.fillAmount = currentTierStep / mCurrentTierLevelCount;
        }
    }

    private IEnumerator UpdateBarSize(KnightEquipmentProgressionData aProgressionData)
    {
        float targetTierStep = aProgressionData.Level - aProgressionData.CurrentTierMinLevel;
        float targetProgress = targetTierStep / mCurrentTierLevelCount;
        if (targetProgress != ProgressBar.fillAmount)
        {
            // Only the final level is animated. The fill jumps to one level below the target, then
            // grows by one level per second of scaled time. For example, a target step of 3 out of
            // 4 jumps to 0.5 and rises to 0.75 over one second.
            float currentTierStep = targetTierStep - 1;   // Start one step before to nicely aim target position

            mBarIncreaseFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_NOTCH_UPGRADE_LOOP, Vector3.zero, Vector3.zero, 0f, "UISpecific", -1f, false);
            mBarIncreaseFX.gameObject.transform.SetParent(ProgressBar.transform);
            mBarIncreaseFX.gameObject.transform.localScale = Vector3.one;
            mBarIncreaseFX.gameObject.transform.localPosition = Vector3.zero;
            while (currentTierStep < targetTierStep)
            {
                currentTierStep += 1 * Time.deltaTime;  // 1 tier = 1 sec
                ProgressBar.fillAmount = currentTierStep / mCurrentTierLevelCount;

                // The effect is placed relative to the bar's center, so a fill of 0 puts it at
                // −width/2 and a fill of 0.5 puts it at 0.
                float fxPosX = ProgressBar.fillAmount * mBarMaxWith - (mBarMaxWith / 2);
                mBarIncreaseFX.gameObject.transform.localPosition = new Vector3(fxPosX, 0f, 0f);

                yield return null;
            }
            // Make sure that the tier status is coherent
            ProgressBar.fillAmount = targetTierStep / mCurrentTierLevelCount;
            mBarIncreaseFX.AddToPool();
            mBarIncreaseFX = null;
        }
        // Clearing the handle tells SetBarSize and OnDestroy that there is no animation left to
        // stop.
        m_UpgradeBarSizeCoroutine = null;
    }
}
