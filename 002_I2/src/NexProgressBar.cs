/*
 * Animates a bar made of a background image, a foreground image and an optional effect slider
 * toward a target fill, in one of several orderings. Each entry point starts nested coroutines
 * that step fill amounts toward the target on fixed-update waits. A virtual hook runs once an
 * animated sequence has finished. Any part left null is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NexProgressBar : MonoBehaviour 
{
    protected const string PROGRESSBAR_BLUE_SPRITENAME = "UiMeterBlue_Ui";
    protected const string PROGRESSBAR_GREEN_SPRITENAME = "UiMeterGreen_Ui";
    protected const string PROGRESSBAR_ORANGE_SPRITENAME = "UiMeterYellow_Ui";
    protected const string PROGRESSBAR_RED_SPRITENAME = "UiMeterOrange_Ui";
    protected const string FXMETER_BLUE_SPRITENAME = "UiLineFxBlue_Ui";
    protected const string FXMETER_GREEN_SPRITENAME = "UiLineFxGreen_Ui";
    protected const string FXMETER_ORANGE_SPRITENAME = "UiLineFxYellow_Ui";
    protected const string FXMETER_RED_SPRITENAME = "UiLineFxOrange_Ui";

    public ImageIgloo MeterBackground;
    public ImageIgloo MeterFrontground;
    public SliderIgloo MeterFXSlider;
    public ImageIgloo MeterFX;
    public float AdjustFrontGroundDuration;
    public float AdjustBackgroundDuration;

    /// <summary>
    /// The default order animates the background before the foreground.
    /// </summary>
    public IEnumerator SetProgressBar(float aValue)
    {
        yield return StartCoroutine(SetProgressBar(aValue, EProgressAnim.BackgroundFirst));
    }

    public IEnumerator SetProgressBar(float aValue, EProgressAnim aAnimType)
    {
        yield return StartCoroutine(PlayProgressBarAnim(aValue, aAnimType));
    }

    protected virtual IEnumerator PlayProgressBarAnim(float aValue, EProgressAnim aAnimType)
    {
        // NoAnim snaps all three parts to aValue immediately and does not call
        // OnPlayProgressBarAnimDone. The three animated modes call it when their sequence ends.
        switch (aAnimType)
        {
            case EProgressAnim.BackgroundFirst:
                yield return StartCoroutine(PlayProgressBarBackgroundFirstAnim(aValue, AdjustFrontGroundDuration, AdjustBackgroundDuration));
                break;
            case EProgressAnim.FrontgroundFirst:
                yield return StartCoroutine(PlayProgressBarFrontgroundFirstAnim(aValue, AdjustFrontGroundDuration, AdjustBackgroundDuration));
                break;
            case EProgressAnim.SameTime:
                yield return StartCoroutine(PlayProgressBarSameTimeAnim(aValue, AdjustFrontGroundDuration, AdjustBackgroundDuration));
                break;
            case EProgressAnim.NoAnim:
                if (MeterBackground != null)
                {
                    MeterBackground.fillAmount = aValue;
                }
                if (MeterFrontground != null)
                {
                    MeterFrontground.fillAmount = aValue;
                }
                if (MeterFXSlider != null)
                {
                    MeterFXSlider.value = aValue;
                }
                break;
        }

        yield break;
    }

    protected virtual IEnumerator PlayProgressBarBackgroundFirstAnim(float aValue, float aFrontGroundDuration, float aBackgroundDuration)
    {
        yield return StartCoroutine(BackgroundMeterAnim(aValue, aBackgroundDuration));
        yield return StartCoroutine(FrontgroundMeterAnim(aValue, aFrontGroundDuration));
        OnPlayProgressBarAnimDone();
    }

    protected virtual IEnumerator PlayProgressBarFrontgroundFirstAnim(float aValue, float aFrontGroundDuration, float aBackgroundDuration)
    {  
        yield return StartCoroutine(FrontgroundMeterAnim(aValue, aFrontGroundDuration));
        yield return StartCoroutine(BackgroundMeterAnim(aValue, aBackgroundDuration));
        OnPlayProgressBarAnimDone();
    }

    protected virtual IEnumerator PlayProgressBarSameTimeAnim(float aValue, float aFrontGroundDuration, float aBackgroundDuration)
    {
        // The background is started but not waited on, so the done hook fires when the foreground
        // finishes, even if a longer background duration is still running.
        StartCoroutine(BackgroundMeterAnim(aValue, aBackgroundDuration));
        yield return StartCoroutine(FrontgroundMeterAnim(aValue, aFrontGroundDuration));
        OnPlayProgressBarAnimDone();
    }

    protected virtual IEnumerator FrontgroundMeterAnim(float aValue, float aFrontGroundDuration)
    {
        if (MeterFXSlider != null)
        {
            // The effect slider is started and not awaited, so it moves alongside the foreground
            // image.
            StartCoroutine(MeterFXAnim(aValue, MeterFXSlider, aFrontGroundDuration));
        }
        if (MeterFrontground != null)
        {
            // If MeterFrontground is null, this coroutine ends at once while the effect slider may
            // still be moving.
            yield return StartCoroutine(MeterAnim(aValue, MeterFrontground, aFrontGroundDuration));
        }
    }

    protected virtual IEnumerator BackgroundMeterAnim(float aValue, float aBackgroundDuration)
    {
        if (MeterBackground != null)
        {
            yield return StartCoroutine(MeterAnim(aValue, MeterBackground, aBackgroundDuration));
        }
    }

    /// <summary>
    /// Each step lerps from the current fill, not the starting one, toward aValue with t = elapsed
    /// / aDuration, where elapsed is capped at aDuration. The motion eases out, and the loop runs
    /// until the computed fill equals aValue. Example, from 0 to 1 over 1 s at 0.1 s per step: 0,
    /// then 0.1, then 0.1 + 0.9 × 0.2 = 0.28, reaching the target when t hits 1. If the fill
    /// already equals aValue, it stops after one step.
    /// </summary>
    protected IEnumerator MeterAnim(float aValue, ImageIgloo aMeter, float aDuration)
    {
        float increment = 0;
        float fillAmount;
        do
        {
            fillAmount = Mathf.Lerp(aMeter.fillAmount, aValue, increment / aDuration);
            aMeter.fillAmount = fillAmount;
            increment += Time.deltaTime;
            increment = Mathf.Min(increment, aDuration);
            yield return new WaitForFixedUpdate(); 
        } while (fillAmount != aValue);
    }

    /// <summary>
    /// Uses the same stepping as MeterAnim, applied to the slider value. The slider is shown first
    /// and hidden again only when it ends at exactly 0 or 1, so it stays visible at intermediate
    /// values.
    /// </summary>
    protected IEnumerator MeterFXAnim(float aValue, SliderIgloo aMeterFx, float aDuration)
    {
        aMeterFx.gameObject.SetActive(true);
        float increment = 0;
        float fillAmount;
        do
        {
            fillAmount = Mathf.Lerp(aMeterFx.value, aValue, increment / aDuration);
            aMeterFx.value = fillAmount;
            increment += Time.deltaTime;
            increment = Mathf.Min(increment, aDuration);
            yield return new WaitForFixedUpdate();  
        } while (fillAmount != aValue);

        if (fillAmount == 1 || fillAmount == 0)
        {
            aMeterFx.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Empty hook for subclasses, called after the BackgroundFirst, FrontgroundFirst and SameTime
    /// sequences.
    /// </summary>
    protected virtual void OnPlayProgressBarAnimDone()
    {

    }
}
