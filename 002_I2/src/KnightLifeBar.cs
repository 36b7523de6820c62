using FrimaEngine;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lifebar specialized for Knights
/// </summary>
public class KnightLifeBar : NexProgressBar
{
    /// <summary>
    /// The flashing white animation's duration
    /// </summary>
    private const float WHITE_FLASH_DURATION = 8.0f;
    
    /// <summary>
    /// The fading out white animation's duration
    /// </summary>
    private const float WHITE_FADEOUT_DURATION = 5.0f;
    
    /// <summary>
    /// The duration of lifebar adjusting to the current character.
    /// </summary>
    private const float ADJUST_LIFEBAR_CURRENTCHARACTER_DURATION = 2.0f;
    
    /// <summary>
    /// The Life bar orange percent.
    /// </summary>
    private const float LIFEBAR_ORANGE_PERCENT = 0.5f;
    
    /// <summary>
    /// The Life bar red percent.
    /// </summary>
    private const float LIFEBAR_RED_PERCENT = 0.2f;

    /// <summary>
    /// Portrait total sprites 
    /// </summary>
    private const string KNIGHT_SPRITENAME = "UiKnightPict{0}_Ui";

    /// <summary>
    /// The KNIGH t_ SPRITENAM e_ REPLAC e_ STRING.
    /// </summary>
    private const string KNIGHT_SPRITENAME_REPLACE_STRING = "{0}";    
    
    /// <summary>
    /// The knight image to be shown in lifebar.
    /// </summary>
    public Image KnightImage;

    public Image SecondKnightImage;

    public GameObject KnightSwitchButton;
    
    public GameObject KnightSwitchArrow;
    
    /// <summary>
    /// The white fx image. This is the whole meter image. Showed during
    /// life change animation
    /// </summary>
    public ImageIgloo MeterWhiteFX;

    public TweenScale m_SecondKnightTweenScale;

    public TweenColor m_SecondKnightTweenColor;

    public TextMeshProUGUI KnightName;

    public ButtonIgloo m_SwapButton;

    /// <summary>
    /// The character shown by this lifebar.
    /// </summary>
    public KnightController CharacterController { get; private set; }

    /// <summary>
    /// Sets the character.
    /// </summary>
    /// <returns>The character.</returns>
    /// <param name="aCharacterController">A character.</param>
    /// <param name="aFlashDelay">A flash delay.</param>
    public virtual IEnumerator SetCharacter(KnightController aCharacterController, float aFlashDelay)
    {
        // Stops any running meter animation or portrait fade, so an earlier swap or hit cannot
        // keep changing the bar after the new knight is set.
        StopAllCoroutines();

        //character HP will remain full after changing character from inactive to active
        //therefore, we need to stop existing tween and make lifebar remain constant even if there's new character.
        //and don't care about OnHPChanged to trigger more than once since we clean it
        //because we change the character with full HP most of the time
        if (CharacterController != null)
            CharacterController.HPChanged -= OnHPChanged;

        // The new controller is dereferenced right away, so it must not be null. The old knight's
        // handler is removed first so only this knight's HP moves the bar.
        CharacterController = aCharacterController;
        CharacterController.HPChanged += OnHPChanged;

        //initialize the color of the fading white meter
        MeterWhiteFX.color = new Color(MeterWhiteFX.color.r, MeterWhiteFX.color.g, MeterWhiteFX.color.b, 0);
        // The white overlay starts hidden at alpha 0, so the next flash builds up from nothing.
        MeterWhiteFX.gameObject.SetActive(false);

        //wait the delay
        yield return new WaitForSeconds(aFlashDelay);

        //now hide the character image and name
        float alpha = 1.0f;
        float progress = 0;

        float startWidth = KnightImage.rectTransform.sizeDelta.x;
        float startHeight = KnightImage.rectTransform.sizeDelta.y;

        // The portraits come back in at 80% size and grow to full size. For example, 100x120
        // starts at 80x96.
        float targetWidth = startWidth * 0.8f;
        float targetHeight = startHeight * 0.8f;

        // The name is cleared during the fade and set again only after the new sprites are loaded.
        KnightName.text = string.Empty;

        // Both portraits fade out together. The loop ends once alpha is no longer above 0.
        do
        {
            progress += Time.deltaTime;
            alpha = 1.0f - Easing.QuadEaseOut(progress, 0.0f, 1.0f, 0.3f);
            KnightImage.color = new Color(KnightImage.color.r, KnightImage.color.g, KnightImage.color.b, alpha);
            SecondKnightImage.color = new Color(SecondKnightImage.color.r, SecondKnightImage.color.g, SecondKnightImage.color.b, alpha);
            yield return null;
        } while (alpha > 0.0f);

        // Sprites are swapped while both portraits are invisible. For a knight type whose name is
        // Foo, the path is "Combat/UI/Portraits/UiKnightPictFoo_Ui".
        KnightImage.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + KNIGHT_SPRITENAME.Replace(KNIGHT_SPRITENAME_REPLACE_STRING, aCharacterController.GetKnightType().ToString()));
        SecondKnightImage.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + KNIGHT_SPRITENAME.Replace(KNIGHT_SPRITENAME_REPLACE_STRING, CombatManager.Instance.GetReserveKnightType().ToString()));
        SetHPToCurrentCharacter();
        KnightName.text = EKnightMap.GetKnightData(aCharacterController.GetKnightType()).LocalizedFirstName;

        progress = 0f;

        //and show them again
        do
        {
            progress += Time.deltaTime;
            alpha = Easing.QuadEaseOut(progress, 0.0f, 1.0f, 0.3f);
            KnightImage.color = new Color(KnightImage.color.r, KnightImage.color.g, KnightImage.color.b, alpha);
            SecondKnightImage.color = new Color(SecondKnightImage.color.r, SecondKnightImage.color.g, SecondKnightImage.color.b, alpha);

            KnightImage.rectTransform.sizeDelta = new Vector2(Easing.QuadEaseOut(progress, targetWidth, startWidth - targetWidth, 0.3f), Easing.QuadEaseOut(progress, targetHeight, startHeight - targetHeight, 0.3f));
            SecondKnightImage.rectTransform.sizeDelta = new Vector2(Easing.QuadEaseOut(progress, targetWidth, startWidth - targetWidth, 0.3f), Easing.QuadEaseOut(progress, targetHeight, startHeight - targetHeight, 0.3f));

            yield return null;
        } while (alpha < 1.0f);
    }

    public void SetKnightsSwitchable(bool aValue)
    {
        // With one knight or fewer in the party, switching is always turned off, whatever the
        // caller asked for.
        if (aValue && ProgressionManager.Instance.GetPartyCount() <= 1)
            aValue = false;

        KnightSwitchButton.SetActive(aValue);
        KnightSwitchArrow.SetActive(aValue);
        // Enabling shows the reserve portrait, but disabling leaves it as it is.
        // RemoveReserveKnight is what hides it.
        if (aValue)
            SecondKnightImage.gameObject.SetActive(true);

        m_SwapButton.interactable = aValue;
        m_SecondKnightTweenScale.enabled = aValue;
        m_SecondKnightTweenColor.enabled = aValue;
    }

    public void RemoveReserveKnight()
    {
        SetKnightsSwitchable(false);
        KnightSwitchButton.SetActive(false);
        KnightSwitchArrow.SetActive(false);
        SecondKnightImage.gameObject.SetActive(false);
    }

    public bool HasReservedKnight()
    {
        // Uses activeInHierarchy, so this also returns false when a parent of the reserve portrait
        // is inactive.
        return SecondKnightImage.gameObject.activeInHierarchy;
    }
    
    /// <summary>
    /// aAnimType is not read. The order is always: flash to full white, snap the front meter under
    /// the white, then fade the white while the background meter catches up.
    /// </summary>
    protected override IEnumerator PlayProgressBarAnim(float aValue, EProgressAnim aAnimType)
    {
        //I'm choosing not to implement a backgroundfirst animation for knight, since it's not gonna be seen by the player, I rather save memory in
        //not creating an extra class to store the same function in KnightLifeBar.
        yield return StartCoroutine(WhiteFlashAnim());
        MeterFrontground.fillAmount = aValue;

        if (MeterFXSlider != null)
        {
            MeterFXSlider.value = aValue;
        }

        // The fade-out is started but not awaited, so it runs alongside the background meter
        // animation.
        StartCoroutine(FadeOutWhiteFlashAnim(aValue));
        yield return StartCoroutine(BackgroundMeterAnim(aValue, AdjustBackgroundDuration));
        OnPlayProgressBarAnimDone();
    }
    
    protected override IEnumerator FrontgroundMeterAnim(float aValue, float aFrontGroundDuration)
    {
        yield return StartCoroutine(MeterAnim(aValue, MeterFrontground, aFrontGroundDuration));
    }

    protected override IEnumerator BackgroundMeterAnim(float aValue, float aBackgroundDuration)
    {
        yield return StartCoroutine(MeterAnim(aValue, MeterBackground, aBackgroundDuration));
    }
    
    protected override void OnPlayProgressBarAnimDone()
    {
        // The colour is picked only after the animation ends. The float casts keep the ratio
        // fractional.
        SetLifeBarColor((float) CharacterController.HP / (float) CharacterController.MaxHP);
        base.OnPlayProgressBarAnimDone();
    }

    /// <summary>
    /// Sets the HP of the character to its current one. Just make the meters go to the right place
    /// Use when switch active character at combat start
    /// </summary>
    private void SetHPToCurrentCharacter()
    {
        // Used when the knight changes. Both meters and the FX slider move to the new knight's
        // ratio over 2 seconds, but the colour is set at once.
        StartCoroutine(FrontgroundMeterAnim((float) CharacterController.HP / (float) CharacterController.MaxHP, ADJUST_LIFEBAR_CURRENTCHARACTER_DURATION));
        StartCoroutine(BackgroundMeterAnim((float) CharacterController.HP / (float) CharacterController.MaxHP, ADJUST_LIFEBAR_CURRENTCHARACTER_DURATION));
        
        if (MeterFXSlider != null)
        {
            StartCoroutine(MeterFXAnim((float) CharacterController.HP / (float) CharacterController.MaxHP, MeterFXSlider, ADJUST_LIFEBAR_CURRENTCHARACTER_DURATION));
        }
        
        //set lifebar color according to the health percentage
        SetLifeBarColor((float) CharacterController.HP / (float) CharacterController.MaxHP);
    }
    
    /// <summary>
    /// Raises the HPC hanged event. Start the life bar change animation
    /// </summary>
    private void OnHPChanged()
    {
        // A new hit cancels the animation in progress. The overlay is reset to alpha 0 because
        // WhiteFlashAnim adds to its current alpha.
        StopAllCoroutines();
        MeterWhiteFX.color = new Color(MeterWhiteFX.color.r, MeterWhiteFX.color.g, MeterWhiteFX.color.b, 0);
        MeterWhiteFX.gameObject.SetActive(false);
        StartCoroutine(PlayProgressBarAnim((float) CharacterController.HP / (float) CharacterController.MaxHP, EProgressAnim.FrontgroundFirst));    
    }

    /// <summary>
    /// White flash lifebar animation.
    /// </summary>
    /// <returns>The flash anim.</returns>
    private IEnumerator WhiteFlashAnim()
    {
        MeterWhiteFX.gameObject.SetActive(true);
        do
        {
            // Alpha rises by 0.125 per physics step, so going from 0 to 1 takes 8 fixed updates.
            MeterWhiteFX.color = new Color(MeterWhiteFX.color.r, MeterWhiteFX.color.g, MeterWhiteFX.color.b,
                MeterWhiteFX.color.a + 0.125f);
            yield return new WaitForFixedUpdate();
        } while (MeterWhiteFX.color.a < 1.0f);
    }

    /// <summary>
    /// White flash lifebar fading animation.
    /// </summary>
    /// <returns>The flash anim.</returns>
    /// <param name="aValue">The value.</param>
    private IEnumerator FadeOutWhiteFlashAnim(float aValue)
    {
        do
        {
            // Alpha drops by 0.2 per physics step, so going from 1 to 0 takes about 5 fixed
            // updates.
            MeterWhiteFX.color = new Color(MeterWhiteFX.color.r, MeterWhiteFX.color.g, MeterWhiteFX.color.b,
                MeterWhiteFX.color.a - LIFEBAR_RED_PERCENT);
            yield return new WaitForFixedUpdate();
        } while (MeterWhiteFX.color.a > 0.0);

        // The white fill is matched to the new value only after it is invisible, so during the
        // fade it still covers the old fill.
        MeterWhiteFX.fillAmount = aValue;
        MeterWhiteFX.gameObject.SetActive(false);
    }

    // Check life percentage to see whether we need to use different sprite.
    private void SetLifeBarColor(float aFillAmount)
    {
        // Below 0.2 the bar is red, below 0.5 orange, otherwise green. For example, 30/100 = 0.3
        // is orange, and exactly 0.5 is green.
        if (aFillAmount < LIFEBAR_RED_PERCENT)
        {
            MeterFrontground.SpriteName = PROGRESSBAR_RED_SPRITENAME;
            if(MeterFX != null)
                MeterFX.SpriteName = FXMETER_RED_SPRITENAME;
        }
        else if (aFillAmount < LIFEBAR_ORANGE_PERCENT)
        {
            MeterFrontground.SpriteName = PROGRESSBAR_ORANGE_SPRITENAME;
            if (MeterFX != null)
                MeterFX.SpriteName = FXMETER_ORANGE_SPRITENAME;
        }
        else
        {
            MeterFrontground.SpriteName = PROGRESSBAR_GREEN_SPRITENAME;
            if (MeterFX != null)
                MeterFX.SpriteName = FXMETER_GREEN_SPRITENAME;
        }

        MeterFrontground.Refresh();
        if (MeterFX != null)
            MeterFX.Refresh();
    }

    //Remove Listeners
    private void OnDestroy()
    {
        // Unsubscribing stops the knight's event from calling into a destroyed bar.
        if (CharacterController != null)
            CharacterController.HPChanged -= OnHPChanged;
    }
}
