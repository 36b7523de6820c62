/*
 * Lets the player pick MAX_KNIGHT_SELECTED knights from a list of slots, then starts the fight.
 * mSelectedKnight is a fixed-size list with one entry per player position, holding the chosen
 * knight or EKnightType.None for a free position. A slot click toggles its knight in or out, and
 * the fight button appears only when no position is free. Start builds the list, wires each slot's
 * click event and dims locked knights. OnFightClicked rebuilds the party in position order and
 * hands control to the combat manager.
 */
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;
using UnityEngine.UI;
using Hydra.Maths;
using TMPro;

public class KnightSelectorScreen : UIScreen 
{
    /// <summary>
    /// Used as an alpha, not a colour channel: a deselected knight's name is drawn at about 0.5
    /// opacity.
    /// </summary>
    private const float NAME_COLOR_UNSELECTED = 128f / 255f;
    private const int MAX_KNIGHT_SELECTED = 2;

    public List<KnightSelectorSlot> KnightSlot;
    public TextMeshProUGUI LevelText;
    public GameObject FightButton;

    public LocalizationID m_lvlLoc;

	public ImageIgloo m_AtlasRef;
	public ImageIgloo m_AtlasRefHitFx;
	public GameObject m_AxlUnavailableText;

    public Color LockedColor;

    private List<EKnightType> mSelectedKnight;
    private Dictionary<EKnightType, KnightSelectorSlot> mKnightSlotByKnightType;

    public ESFX m_SelectedSFX;
    public ESFX m_UnselectedSFX;

    void Start()
    {
        // Pre-filled with None so positions can be assigned by index. With 2 positions the list
        // starts as [None, None].
        mSelectedKnight = new List<EKnightType>();
        for (int i = 0; i < MAX_KNIGHT_SELECTED; i++)
        {
            mSelectedKnight.Add(EKnightType.None);
        }

		// The localized label is wrapped in a size tag, and the team level number follows it at
		// normal size.
		LevelText.text = "<size=20>" + m_lvlLoc.Text + "</size>" + MonoSingleton<ProgressionManager>.Instance.TeamLevel;
		mKnightSlotByKnightType = new Dictionary<EKnightType, KnightSelectorSlot>();
		foreach (KnightSelectorSlot knightSlot in KnightSlot)
        {
            // Dictionary.Add throws if two slots share a knight type.
            mKnightSlotByKnightType.Add(knightSlot.KnightType, knightSlot);
            knightSlot.KnightClicked += OnKnightSelected;
            knightSlot.KnightName.text = EKnightMap.GetKnightData(knightSlot.KnightType).LocalizedFirstName;

            // Locked slots get a non-interactive button, a half-transparent empty name and
            // LockedColor, so the button cannot be used to pick them.
            if (!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(knightSlot.KnightType))
            {
                knightSlot.GetComponent<ButtonIgloo>().interactable = false;
                knightSlot.KnightName.color = new Color(knightSlot.KnightName.color.r, knightSlot.KnightName.color.g, knightSlot.KnightName.color.b, 0.5f);
                knightSlot.SlotImage.color = LockedColor;
                knightSlot.KnightName.text = string.Empty;

            }
        }

		// The Axl notice is shown exactly when that knight type is locked.
		m_AxlUnavailableText.SetActive(!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.Axl));

        FightButton.SetActive(false);
    }

    protected override void OnDestroy() {
        foreach (KnightSelectorSlot knightSlot in KnightSlot) {
            knightSlot.KnightClicked -= OnKnightSelected;
        }
        mKnightSlotByKnightType = null;

        if (m_AtlasRef != null) {
			// Unloads the texture of this atlas at the resolution index currently in use.
			AtlasData atlasData = m_AtlasRef.m_Atlas.GetAtlasData(ResolutionManager.BestResolutionIndex);
			Resources.UnloadAsset(atlasData.m_Texture.target as Texture);
		}

		if (m_AtlasRefHitFx != null) {
			AtlasData atlasData = m_AtlasRefHitFx.m_Atlas.GetAtlasData(ResolutionManager.BestResolutionIndex);
			Resources.UnloadAsset(atlasData.m_Texture.target as Texture);
		}

		base.OnDestroy();
    }

    public void OnFightClicked()
    {
        FightButton.SetActive(false);
        MonoSingleton<ProgressionManager>.Instance.ClearParty();
        // Knights are added in position order after the party is cleared, so position 0 is added
        // first.
        foreach (EKnightType knightType in mSelectedKnight)
        {
            MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(knightType);
        }

        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.KnightSelectorScreen);
        FinishBattleLoading();
    }

    void OnKnightSelected(KnightSelectorSlot aKnightSlot)
    {
        // A knight already in the list is deselected, which frees its position. Otherwise the
        // knight takes the lowest free position.
        int index = mSelectedKnight.IndexOf(aKnightSlot.KnightType);
        if (index != -1)
        {
            mSelectedKnight[index]= EKnightType.None;
            aKnightSlot.SetKnightIndex(-1);
            aKnightSlot.GetComponent<ImageIgloo>().color = aKnightSlot.StartColor;
            aKnightSlot.KnightName.color = new Color(aKnightSlot.KnightName.color.r, aKnightSlot.KnightName.color.g, aKnightSlot.KnightName.color.b, NAME_COLOR_UNSELECTED);
            MonoSingleton<AudioManager>.Instance.PlaySound(m_UnselectedSFX.ToString());
        }
        else
        {
            // If both positions are taken, for example [A, B], clicking a third knight finds no
            // None, so the list and the slot stay unchanged.
            for (int i = 0; i < MAX_KNIGHT_SELECTED; i++)
            {
                if (mSelectedKnight[i] == EKnightType.None)
                {
                    mSelectedKnight[i] = aKnightSlot.KnightType;
                    aKnightSlot.SetKnightIndex(i);
                    aKnightSlot.GetComponent<ImageIgloo>().color = new Color(1f, 1f, 1f);
                    aKnightSlot.KnightName.color = new Color(aKnightSlot.KnightName.color.r, aKnightSlot.KnightName.color.g, aKnightSlot.KnightName.color.b, 1f);
                    MonoSingleton<AudioManager>.Instance.PlaySound(m_SelectedSFX.ToString());
                    break;
                }
            }
        }

        // Fight is offered only when every position is filled, and deselecting any knight hides it
        // again.
        if (!mSelectedKnight.Contains(EKnightType.None))
        {
            FightButton.SetActive(true);
        }
        else
        {
            FightButton.SetActive(false);
        }
    }

    void FinishBattleLoading()
    {
        MonoSingleton<CombatManager>.Instance.KnightSelectionFinish();
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.KnightSelectorScreen);
    }
}
