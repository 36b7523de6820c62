/*
 * Shows one power's charge meter: SetPower picks the icon and a glow sprite matching the power's
 * color, and Charge fills the icon vertically and moves the slider effect to the same fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatPowerChargeUI : MonoBehaviour
{
	const string FX_GREEN_SPRITENAME  = "UiLineFxGreen_Ui";
	const string FX_YELLOW_SPRITENAME = "UiLineFxYellow_Ui";
	const string FX_RED_SPRITENAME    = "UiLineFxRed_Ui";
	const string FX_WHITE_SPRITENAME  = "UiLineFxWhite_Ui";
	const string FX_BLUE_SPRITENAME   = "UiLineFxBlue_Ui";

	public PowerIcon PowerImage;
	public SliderIgloo PowerSliderFX;
	public ImageIgloo PowerFX;

	public void SetPower( EPower aPower )
	{
		// Pins the slider handle's y at -9 and keeps its current x.
		PowerSliderFX.handleRect.anchoredPosition = new Vector2(PowerSliderFX.handleRect.anchoredPosition.x, -9);

		PowerImage.SetPower( aPower );

		// A color with no case here keeps the previous sprite, but Refresh still runs.
		switch ( PowerUtil.GetPowerData( aPower ).PowerColor )
		{
			case EPowerColor.BLUE: 
			{
				PowerFX.SpriteName = FX_BLUE_SPRITENAME;
			}break;
			case EPowerColor.GREEN: 
			{
				PowerFX.SpriteName = FX_GREEN_SPRITENAME;
			}break;
			case EPowerColor.RED: 
			{
				PowerFX.SpriteName = FX_RED_SPRITENAME;
			}break;
			case EPowerColor.WHITE: 
			{
				PowerFX.SpriteName = FX_WHITE_SPRITENAME;
			}break;
			case EPowerColor.YELLOW: 
			{
				PowerFX.SpriteName = FX_YELLOW_SPRITENAME;
			}break;
		}

		PowerFX.Refresh();
	}

	public void Charge( float aFillAmount )
	{
		PowerImage.SimpleImage.type = Image.Type.Filled;
		PowerImage.SimpleImage.fillMethod = Image.FillMethod.Vertical;
		// The icon fills only to 94% of the fraction, so 0.5 fills it to 0.47 while the slider
		// sits at 0.5.
		PowerImage.SimpleImage.fillAmount = aFillAmount * 0.94f;
		PowerSliderFX.value = aFillAmount;
	}
}
