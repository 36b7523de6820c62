/*
 * Drives a boss health bar from one EnemyController's HPChanged event. SetCharacter detaches any
 * previous boss, loads the portrait and localized name, and eases all meters to the current HP
 * ratio over two seconds. Each HP change cancels running animations and resets the white overlay
 * to hidden and transparent. It then flashes the overlay in, snaps the front meter to the new
 * ratio, and fades the overlay while the background meter catches up.
 */
using System.Collections;
using FrimaEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BossLifeBar : NexProgressBar
{
	private const float WHITE_FLASH_DURATION = 8f;

	private const float WHITE_FADEOUT_DURATION = 5f;

	private const float ADJUST_LIFEBAR_CURRENTCHARACTER_DURATION = 2f;

	private const string BOSS_SPRITENAME = "UiBossPict{0}_Ui";

	private const string BOSS_SPRITENAME_REPLACE_STRING = "{0}";

	public Image BossImage;

	public ImageIgloo MeterWhiteFX;

	public TextMeshProUGUI BossName;

	public EnemyController CharacterController
	{
		get;
		private set;
	}

	public void SetCharacter(EnemyController aCharacterController)
	{
		// Stopping coroutines and unsubscribing the previous boss keeps an old boss's animations
		// or HP events from moving this bar.
		StopAllCoroutines();
		if (CharacterController != null)
		{
			CharacterController.HPChanged -= OnHPChanged;
		}
		CharacterController = aCharacterController;
		CharacterController.HPChanged += OnHPChanged;
		MeterWhiteFX.color = new Color(MeterWhiteFX.color.r, MeterWhiteFX.color.g, MeterWhiteFX.color.b, 0f);
		MeterWhiteFX.gameObject.SetActive(false);
		// Spaces are stripped from the enemy name before it fills the placeholder, so "Big Boss"
		// loads "Combat/UI/Portraits/UiBossPictBigBoss_Ui".
		BossImage.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + BOSS_SPRITENAME.Replace(BOSS_SPRITENAME_REPLACE_STRING, aCharacterController.GetEnemyData().Name.Replace(" ", string.Empty)));
		SetHPToCurrentCharacter();
		string text = aCharacterController.GetEnemyData().m_NameLocID.Text;
		if (!string.IsNullOrEmpty(text))
		{
			BossName.text = text;
			return;
		}
		// When the localized text is null or empty, the raw text ID is shown with a prefix and an
		// error is logged.
		BossName.text = "TO LOC : " + aCharacterController.GetEnemyData().m_NameLocID.m_TextID;
		Debug.LogError(aCharacterController.name + " Is not localized! ");
	}

	protected override IEnumerator PlayProgressBarAnim(float aValue, EProgressAnim aAnimType)
	{
		// The flash must finish before the front meter jumps, so the overlay covers the change;
		// the fade is not awaited and runs alongside the background meter.
		yield return StartCoroutine(WhiteFlashAnim());
		MeterFrontground.fillAmount = aValue;
		if (MeterFXSlider != null)
		{
			MeterFXSlider.value = aValue;
		}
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
		SetLifeBarColor((float)CharacterController.HP / (float)CharacterController.MaxHP);
		base.OnPlayProgressBarAnimDone();
	}

	private void SetHPToCurrentCharacter()
	{
		// The ratio is HP over MaxHP as floats, e.g. 30 of 120 gives 0.25; the front, background
		// and optional FX meters all animate at once over 2 seconds.
		StartCoroutine(FrontgroundMeterAnim((float)CharacterController.HP / (float)CharacterController.MaxHP, 2f));
		StartCoroutine(BackgroundMeterAnim((float)CharacterController.HP / (float)CharacterController.MaxHP, 2f));
		if (MeterFXSlider != null)
		{
			StartCoroutine(MeterFXAnim((float)CharacterController.HP / (float)CharacterController.MaxHP, MeterFXSlider, 2f));
		}
		SetLifeBarColor((float)CharacterController.HP / (float)CharacterController.MaxHP);
	}

	private void OnHPChanged()
	{
		StopAllCoroutines();
		MeterWhiteFX.color = new Color(MeterWhiteFX.color.r, MeterWhiteFX.color.g, MeterWhiteFX.color.b, 0f);
		MeterWhiteFX.gameObject.SetActive(false);
		// Unity will not start a coroutine on an inactive object, so while the bar is hidden the
		// change is not animated.
		if (base.gameObject.activeSelf)
		{
			StartCoroutine(PlayProgressBarAnim((float)CharacterController.HP / (float)CharacterController.MaxHP, EProgressAnim.FrontgroundFirst));
		}
	}

	private IEnumerator WhiteFlashAnim()
	{
		MeterWhiteFX.gameObject.SetActive(true);
		// Adds 0.125 alpha per fixed step; starting from the zero alpha that callers set, it
		// reaches full opacity in 8 steps.
		do
		{
			Color color = MeterWhiteFX.color;
			MeterWhiteFX.color = new Color(color.r, color.g, color.b, color.a + 0.125f);
			yield return new WaitForFixedUpdate();
		}
		while (MeterWhiteFX.color.a < 1f);
	}

	private IEnumerator FadeOutWhiteFlashAnim(float aValue)
	{
		while (true)
		{
			Color color = MeterWhiteFX.color;
			// Subtracts 0.2 alpha per fixed step, about five steps from opaque; the overlay's fill
			// is then matched to the new value and it is hidden.
			MeterWhiteFX.color = new Color(color.r, color.g, color.b, color.a - 0.2f);
			yield return new WaitForFixedUpdate();
			if (MeterWhiteFX.color.a <= 0f)
			{
				break;
			}
		}
		MeterWhiteFX.fillAmount = aValue;
		MeterWhiteFX.gameObject.SetActive(false);
	}

	private void SetLifeBarColor(float aFillAmount)
	{
		// The front meter and the optional FX meter are given the red sprite names and then
		// refreshed.
		MeterFrontground.SpriteName = PROGRESSBAR_RED_SPRITENAME;
		if (MeterFX != null)
		{
			MeterFX.SpriteName = FXMETER_RED_SPRITENAME;
		}
		MeterFrontground.Refresh();
		if (MeterFX != null)
		{
			MeterFX.Refresh();
		}
	}

	private void OnDestroy()
	{
		// Unsubscribing keeps the boss's HPChanged from calling into a destroyed bar.
		if (CharacterController != null)
		{
			CharacterController.HPChanged -= OnHPChanged;
		}
	}
}
