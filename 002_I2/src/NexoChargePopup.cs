/*
 * Popup that compares a power's current and next charge level, shows the upgrade cost, and counts
 * down until enough energy is available. InitInfos reads the power, level, cost and callback, then
 * draws two shields. Update refreshes the timer only while m_CanUpdate is true. OKButtonClick
 * releases the icon sprites, stops updates, runs the callback and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using FrimaEngine;

public class NexoChargePopup : UIScreen
{
	[Serializable]
	public struct NexoChargeShield
	{
		public Image m_ShieldIcon;
		public List<GameObject> m_Stars;
	}
	/// <summary>
	/// Index 0 shows the current level and index 1 the next level.
	/// </summary>
	public NexoChargeShield[] m_Shields;

	public TextMeshProUGUI m_CostLabel;
	public TextMeshProUGUI m_TimerLabel;

	private bool m_CanUpdate;

	private EPower m_Power;
	private int m_PowerLevel;
	private int m_PowerUpgradeCost;
	private Action m_Callback;

	public override void InitInfos( object a_Infos )
	{
		// Kept false while fields are being filled, so Update does not read a half-set cost.
		m_CanUpdate = false;

		object[] infos = a_Infos as object[];
	    m_Power = (EPower)(int)infos[0];
		m_PowerLevel = (int)infos[1];
		// Index 2 must be a boxed float; the cost is rounded, so 12.5f becomes 12 because
		// Mathf.RoundToInt rounds halves to even.
		m_PowerUpgradeCost = Mathf.RoundToInt((float)infos[2]);
		m_Callback = (Action)infos[3];

		m_CostLabel.text = m_PowerUpgradeCost.ToString();

		PowerData powerData = PowerUtil.GetPowerData(m_Power);
		UpdateShield(m_Shields[0], powerData.PowerColor, m_PowerLevel, powerData);
		UpdateShield(m_Shields[1], powerData.PowerColor, m_PowerLevel + 1, powerData);

		m_CanUpdate = true;
	}

	private void UpdateShield(NexoChargeShield aShield, EPowerColor aPowerColor, int aLevel, PowerData aPowerData)
	{
		for(int i = 0; i < aShield.m_Stars.Count; ++i)
		{
			// Only the star whose index equals the color's numeric value is shown, and only for a
			// level above zero; for color value 2 and level 3, star 2 shows "3" and every other
			// star is hidden.
			if((i == (int)aPowerColor) && aLevel > 0)
			{
				aShield.m_Stars[i].SetActive(true);
				aShield.m_Stars[i].GetComponentInChildren<TextMeshProUGUI>().text = aLevel.ToString();
			}
			else
			{
				aShield.m_Stars[i].SetActive(false);
			}
		}
		aShield.m_ShieldIcon.sprite = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddTextureReference("Powers/Icons/" + aPowerData.PowerNameID);
	}

	private void Update()
	{
		if(m_CanUpdate)
		{
			TimeSpan time = ProgressionManager.PowerProgressionManager.GetTimeUntilRequiredEnergyUnit(m_PowerUpgradeCost);
			// Hours come from TotalHours, so they can exceed 23: 1 day, 2 hours, 5 minutes and 9
			// seconds displays as "26:05:09".
			m_TimerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, (int)time.Minutes, (int)time.Seconds);
		}
	}

	public void OKButtonClick()
	{
		// The icon references are released before the sprite manager is destroyed.
		UnLoadShieldIcon();
		if(MonoSingleton<SpriteResourcesManager>.IsInstantiated)
		{
			Destroy(MonoSingleton<SpriteResourcesManager>.Instance);
		}

		// Stopping updates before the labels are nulled keeps Update from writing to a null label.
		m_CanUpdate = false;

		if(m_Callback != null)
		{
			m_Callback();
		}
        
        m_CostLabel = null;
        m_TimerLabel = null;

        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen( this );
    }
    
	public void UnLoadShieldIcon()
	{
		for(int i = 0; i < m_Shields.Length; i++)
		{
			MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference("Powers/Icons/" + m_Shields[i].m_ShieldIcon.sprite.name);
		}
	}
}
