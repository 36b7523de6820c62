/*
 * Runs a boss cutscene whose voice-over bank is named from an inspector field rather than from the
 * object name. When IsUniqueDialog is set, showing a dialog pauses the animation until the popup
 * closes, and closing it ends the whole cutscene. Three context-menu helpers rewrite the dialog
 * data of the first event.
 */
using System;
using UnityEngine;
using FrimaEngine;

public class BossCutsceneController : NewCutsceneController
{
	public bool IsHidingCharacters;
	private const string DIALOG_PATH = "Audio/SoundBanks/VO/Dialog/";
	public string m_SoundBankToLoad = string.Empty;
	public string m_ChapterNumber = string.Empty;
	public bool IsReapearingBoss = true;
	public bool IsReapearingKnight = true;
	public bool IsUniqueDialog = true;

	/// <summary>
	/// Builds the path and name from m_SoundBankToLoad and the current language code. For example,
	/// "Boss1" with "en" gives path "Audio/SoundBanks/VO/Dialog/Boss1" and name "Boss1_en".
	/// </summary>
	protected override RData GetCutSceneVOSoundBank()
	{
		string soundBankVOPath = DIALOG_PATH + this.m_SoundBankToLoad;
		string soundBankVOName = this.m_SoundBankToLoad + "_" + I2.Loc.LocalizationManager.CurrentLanguageCode;
		RData result = new RData(soundBankVOPath, soundBankVOName, typeof(GameObject));
		if (RData.IsNullOrEmpty(result))
		{
			Debug.LogError("CutScene::GetCutSceneVOSoundBank, No cutscene VO : soundBankVOPath: " + soundBankVOPath + " soundBankVOName: " + soundBankVOName);
		}
		return result;
	}

	protected override void ShowDialog()
	{
		base.ShowDialog();
		// The base call has already opened the popup, so WaitForDialogEnd sees it active and
		// freezes the animator.
		if (this.IsUniqueDialog)
		{
			this.WaitForDialogEnd();
		}
	}

	protected override void OnDialogCompleted()
	{
		base.OnDialogCompleted();
		// The base call restores animator speed first, then the cutscene ends after the single
		// dialog.
		if (this.IsUniqueDialog)
		{
			this.EndCutscene();
		}
	}

	[ContextMenu("SetupDialogsFromEvents")]
	public void SetupDialogsFromEvents()
	{
		// Copies the first dialog line of event i into slot i of event 0's list, adding empty
		// entries as needed, so event 0 ends up holding one line per event.
		for (int i = 0; i < this.m_Events.Count; i++)
		{
			if (this.m_Events[0].m_Dialog.Count <= i)
			{
				DialogTextData dialogTextData = new DialogTextData();
				dialogTextData.m_LocID = new LocalizationID();
				this.m_Events[0].m_Dialog.Add(dialogTextData);
			}
			this.m_Events[0].m_Dialog[i].DialogDirection = this.m_Events[i].m_Dialog[0].DialogDirection;
			this.m_Events[0].m_Dialog[i].Speaker = this.m_Events[i].m_Dialog[0].Speaker;
			this.m_Events[0].m_Dialog[i].m_LocID.m_TextID = this.m_Events[i].m_Dialog[0].m_LocID.m_TextID;
			this.m_Events[0].m_Dialog[i].AudioToPlay = this.m_Events[i].m_Dialog[0].AudioToPlay;
		}
	}

	[ContextMenu("ApplyEventsNameV2")]
	public void ApplyEventsNameV2()
	{
		int num = 0;
		while (num < this.m_Events[0].m_Dialog.Count)
		{
			string text = this.m_Events[0].m_Dialog[num].m_LocID.m_TextID;
			text = text.Replace("SimpleDialogue/Chapter", string.Empty);
			// Strips the chapter prefix, then drops the next three characters. For example,
			// "SimpleDialogue/Chapter03/Line1" becomes "Line1", and chapter "03" gives
			// "Chapter_03_Line1". A remainder shorter than three characters makes Substring throw.
			text = text.Substring(3);
			this.m_Events[0].m_Dialog[num].AudioToPlay = string.Concat(new object[]
			{
				"Chapter_",
				this.m_ChapterNumber,
				"_",
				text
			});
			num++;
		}
	}

	[ContextMenu("ApplyChapters")]
	public void ApplyChapters()
	{
		int num = 0;
		// Replaces every text ID in event 0 with only the chapter prefix, discarding any per-line
		// suffix.
		while (num < this.m_Events[0].m_Dialog.Count)
		{
			this.m_Events[0].m_Dialog[num].m_LocID.m_TextID = "SimpleDialogue/Chapter" + this.m_ChapterNumber + "/";
			num++;
		}
	}
}
