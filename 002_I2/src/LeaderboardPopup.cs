/*
 * Shows a leaderboard popup. Awake hides every part, checks the server connection and the token,
 * then either shows a message or requests the board. ScoreEntry carries one row's rank, name,
 * score and powers to TimeScoreView. The loading box is shown around the request. A coroutine
 * loads the list prefab, clones it once per entry and disposes it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;

using System.Collections;
using TMPro;
using I2.Loc;

public class ScoreEntry
{
	public int     m_Rank;
	public string  m_Username;
	/// <summary>
	/// TimeScoreView reads this as a duration in milliseconds.
	/// </summary>
	public int     m_Score;
	public EPower[] m_Powers;
}

public class LeaderboardPopup : UIScreen
{
	public TimeScoreView m_PlayerScoreView;
	public VerticalLayoutGroup m_ScrollListContents;
    public RData m_ListItem;

	public GameObject m_LoadingBox;
	public GameObject m_MessageBox;
	public TextMeshProUGUI m_MessageBoxLabel;

	public LocalizationID m_LocNetworkError;
	public LocalizationID m_LocNoResult;
	public LocalizationID m_LocNoToken;

    public void Awake()
    {
    	m_PlayerScoreView.gameObject.SetActive(false);
        HideLoading();
        HideMessage();
    	LoadScores();
    }

	private void LoadScores()
	{
		// With no connection or an empty token, a message is shown instead, no request is made and
		// the loading box stays hidden.
		if (!MonoSingleton<ApplicationManager>.Instance.IsConnectedToLegoServer)
		{
			ShowMessage(m_LocNetworkError);
			return;
		}

		string token = MonoSingleton<LegoIdManager>.Instance.Token;
		if (token == string.Empty)
		{
			ShowMessage(m_LocNoToken);
			return;
		}

		ShowLoading();
		// The callback hides the loading box first, whatever the outcome.
		CloudServices.Instance.GetBoard(token, 0, delegate(EAsyncResult boardResult, ScoreEntry[] scores, ScoreEntry playerScore)
		{
			HideLoading();

			// An empty score list counts as no result even when the call succeeded.
			if (boardResult == EAsyncResult.SUCCESS && scores.Length > 0)
			{
				DisplayPlayerScore(playerScore);
				StartCoroutine(PopulateLeaderboard(scores));
			}
			else
			{
				ShowMessage(m_LocNoResult);
			}
		});
	}

	private void DisplayPlayerScore(ScoreEntry aScore)
	{
		// A null player score leaves the player row hidden, as Awake left it.
		if (aScore != null)
		{
			m_PlayerScoreView.gameObject.SetActive(true);
			m_PlayerScoreView.Score = aScore;
		}
	}

    private IEnumerator PopulateLeaderboard(ScoreEntry[] aScores)
    {
        Coroutine listItemLoading = m_ListItem.Load();
        yield return listItemLoading;

        for (int i = 0; i < aScores.Length; i++)
        {
            // Each clone is parented with worldPositionStays set to false, so it takes a local
            // transform under the layout.
            GameObject listItem = Instantiate(m_ListItem.target) as GameObject;
            listItem.transform.SetParent(m_ScrollListContents.transform, false);

            TimeScoreView timeScoreView = listItem.GetComponentInChildren<TimeScoreView>();
            timeScoreView.Score = aScores[i];
        }

        // The prefab is released only after all clones exist, and the clones remain.
        m_ListItem.Dispose();
    }

	private void ShowMessage(LocalizationID aMessage)
	{
		m_MessageBox.SetActive(true);
		m_MessageBoxLabel.text = aMessage.Text;
	}

	private void HideMessage()
	{
		m_MessageBox.SetActive(false);
	}

	private void ShowLoading()
	{
		m_LoadingBox.SetActive(true);
	}

	private void HideLoading()
	{
		m_LoadingBox.SetActive(false);
	}

    public void OnClickClose()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
		MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }
}
