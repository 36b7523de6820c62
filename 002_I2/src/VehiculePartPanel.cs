/*
 * Shows one vehicle part for a knight: blueprint count, picture, cost and which action is offered.
 * DisplayPart picks the upgrade, build or completed view from the part's progression and resumes
 * an upgrade timer that is still running. Upgrading consumes blueprints and starts a persistent
 * timer, whose progress a coroutine polls each frame. On completion the part is marked built and
 * the panel redraws, while building only raises ButtonBuildClicked for a listener.
 */
using System.Collections;
using FrimaEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VehiculePartPanel : UnityBehaviour
{
	private VehiculePart mVehiculePart;

	private VehiculePartProgression mVehiculePartProgression;

	private EKnightType m_KnightType;

	private const string PART_IMAGE_NAME = "UiVehicle{0}Part{1}_Ui";

	public TextMeshProUGUI m_BluePrintNum;

	public ImageIgloo m_PartPicture;

	public TextMeshProUGUI m_CostLabel;

	public GameObject m_ButtonUpgrade;

	public GameObject m_ButtonBuild;

	public GameObject m_Panel;

	public GameObject m_MeterBuildUp;

	public GameObject m_CompletedVisual;

	public TextMeshProUGUI m_CompletedLabel;

	public GameObject m_BluePrintPanel;

	public ImageIgloo PartUpgradeMeter;

	public TextMeshProUGUI PartUpgradeText;

	public ImageIgloo m_IconBluePrint;

	public LinkImageIgloo m_CostIcon;

	/// <summary>
	/// Latches after the first build click so ButtonBuildClicked fires once; nothing in this class
	/// clears it.
	/// </summary>
	private bool m_BuildButtonClick;

	[HideInInspector]
	public int m_Index;

	public event System.Action<VehiculePart, int> ButtonBuildClicked;

	public void DisplayPart(EKnightType aKnightType, VehiculePart aVehiculeData, VehiculePartProgression aPartProgression)
	{
		m_CompletedLabel.text = MonoSingleton<GarageManager>.Instance.m_CompletedID.Text.ToUpper();
		mVehiculePart = aVehiculeData;
		mVehiculePartProgression = aPartProgression;
		m_KnightType = aKnightType;
		m_IconBluePrint.ChangeSprite(aVehiculeData.m_BlueprintSprite);
		m_CostIcon.ChangeSprite(aVehiculeData.m_BlueprintSprite);
		Color aColor = MonoSingleton<GarageManager>.Instance.m_NotEnoughBluePrint;
		int blueprintCountForVehiculeSlot = MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForVehiculeSlot(aKnightType, aVehiculeData.PartType);
		int bluePrintMaxCount = MonoSingleton<GarageManager>.Instance.m_BluePrintMaxCount;
		// The count takes the enough colour once it reaches the maximum, e.g. 10 of 10, while 7 of
		// 10 keeps the not-enough colour.
		if (blueprintCountForVehiculeSlot >= bluePrintMaxCount)
		{
			aColor = MonoSingleton<GarageManager>.Instance.m_EnoughBluePrint;
		}
		m_BluePrintNum.text = "<color=" + ColorUtil.ColorToHex(aColor) + ">" + blueprintCountForVehiculeSlot + "</color> / " + bluePrintMaxCount;
		// Uses the knight type's enum name and a one-based part number, so PartType value 2 gives
		// "Part3".
		m_PartPicture.SpriteName = string.Format(PART_IMAGE_NAME, aKnightType, (int)aVehiculeData.PartType + 1);
		m_PartPicture.Refresh();
		// Levels remain while CostByLevel has more entries than the current level; with 3 entries,
		// level 3 shows the completed view.
		if (aVehiculeData.CostByLevel.Count > aPartProgression.CurrentLevel)
		{
			// A part that is built but not yet placed offers building; otherwise the blueprint
			// panel offers an upgrade.
			if (mVehiculePartProgression.IsBuilded && !mVehiculePartProgression.IsPlacedOnVehicule)
			{
				m_BluePrintPanel.SetActive(false);
				m_ButtonBuild.SetActive(true);
				m_ButtonUpgrade.SetActive(false);
			}
			else
			{
				m_BluePrintPanel.SetActive(true);
				m_ButtonUpgrade.GetComponent<Button>().interactable = true;
				m_ButtonUpgrade.SetActive(true);
				m_ButtonBuild.SetActive(false);
			}
			m_CostLabel.text = aVehiculeData.BlueprintCountRequired.ToString();
			// The upgrade is disabled when blueprints fall short of the required count, which is
			// checked separately from the displayed maximum.
			if (MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForVehiculeSlot(aKnightType, aVehiculeData.PartType) < aVehiculeData.BlueprintCountRequired)
			{
				m_ButtonUpgrade.GetComponent<Button>().interactable = false;
			}
			m_CompletedVisual.SetActive(false);
		}
		else
		{
			m_BluePrintPanel.SetActive(false);
			m_CompletedVisual.SetActive(true);
			m_ButtonBuild.SetActive(false);
			m_ButtonUpgrade.SetActive(false);
		}
		// No ongoing timer leaves the view as set. A running timer resumes the meter. A finished
		// one marks an unbuilt part built and shows the build button.
		if (!mVehiculePartProgression.UpgradeTimer.Ongoing)
		{
			return;
		}
		if (!mVehiculePartProgression.UpgradeTimer.IsComplete)
		{
			ActivateBuildTimer();
			return;
		}
		if (!mVehiculePartProgression.IsBuilded)
		{
			mVehiculePartProgression.IsBuilded = true;
			mVehiculePartProgression.IsPlacedOnVehicule = false;
			m_ButtonBuild.SetActive(true);
			m_ButtonUpgrade.SetActive(false);
		}
	}

	private void ActivateBuildTimer()
	{
		m_Panel.SetActive(false);
		m_MeterBuildUp.SetActive(true);
		MonoSingleton<AudioManager>.Instance.PlaySound("Upgrade_Equipment_01", 1f, 0f, 0f);
		// The duration is looked up in seconds by the current level, so UpgradeDurationByLevel
		// needs an entry for that level.
		mVehiculePartProgression.UpgradeTimer.Duration = System.TimeSpan.FromSeconds(mVehiculePart.UpgradeDurationByLevel[mVehiculePartProgression.CurrentLevel]);
		MonoSingleton<TimeManager>.Instance.RegisterTimerListener(mVehiculePartProgression.UpgradeTimer, OnTimerCompleted, true);
		StartCoroutine(UpgradeProcess());
	}

	public void ButtonUpgradeClick()
	{
		// Nothing changes unless the blueprints are consumed; the count is then shown as a plain
		// number, without colour or maximum.
		if (MonoSingleton<InventoryManager>.Instance.ConsumeBlueprintForVehiculeSlot(m_KnightType, mVehiculePart.PartType))
		{
			m_BluePrintNum.text = MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForVehiculeSlot(m_KnightType, mVehiculePart.PartType).ToString();
			m_ButtonUpgrade.SetActive(false);
			m_ButtonBuild.SetActive(true);
			ActivateBuildTimer();
		}
	}

	public void ButtonBuildClick()
	{
		if (!m_BuildButtonClick)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("Upgrade_Equipment", 1f, 0f, 0f);
			if (this.ButtonBuildClicked != null)
			{
				this.ButtonBuildClicked(mVehiculePart, m_Index);
			}
			m_BuildButtonClick = true;
		}
	}

	protected override void OnDestroy()
	{
		Clean();
		base.OnDestroy();
	}

	public void Clean()
	{
		// Needs DisplayPart to have run first, since the timer comes from the stored progression.
		MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(mVehiculePartProgression.UpgradeTimer, OnTimerCompleted);
		m_MeterBuildUp.SetActive(false);
		m_Panel.SetActive(true);
		StopAllCoroutines();
	}

	private IEnumerator UpgradeProcess()
	{
		do
		{
			float upgradeProgress = (float)mVehiculePartProgression.UpgradeTimer.Progress;
			PartUpgradeMeter.fillAmount = upgradeProgress;
			// The percentage is truncated, so progress 0.456 shows "45%"; the loop ends once the
			// fill reaches 1.
			PartUpgradeText.text = (int)(upgradeProgress * 100f) + "%";
			yield return null;
		}
		while (PartUpgradeMeter.fillAmount < 1f);
	}

	public void OnTimerCompleted(PersistentTimer aTimer)
	{
		// The listener is removed and the timer reset before the part is marked built, then
		// DisplayPart redraws from the new state.
		MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(aTimer, OnTimerCompleted);
		MonoSingleton<AudioManager>.Instance.StopSound("Upgrade_Equipment_01");
		aTimer.Reset();
		if (!mVehiculePartProgression.IsBuilded)
		{
			mVehiculePartProgression.IsBuilded = true;
			mVehiculePartProgression.IsPlacedOnVehicule = false;
		}
		m_MeterBuildUp.SetActive(false);
		m_Panel.SetActive(true);
		m_CompletedVisual.SetActive(true);
		DisplayPart(m_KnightType, mVehiculePart, mVehiculePartProgression);
	}
}
