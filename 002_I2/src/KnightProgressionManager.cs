/*
 * Keeps each of the five knights' level stats for the current and next character level, refreshing
 * them from per-knight table resources. Init stores the ProgressionManager, subscribes to its team
 * level-up event and maps each knight to its resource; Dispose removes that subscription. A team
 * level-up reloads every knight in turn through coroutines run on the ProgressionManager. A
 * per-knight event is raised after each knight and one final event when all are done.
 * UpdateKnightStatsFromKnightProgressionData copies the current level's stats onto a
 * CharacterStats.
 */
using System.Collections;
using System;

using UnityEngine;
using FrimaEngine;

[Serializable]
public class KnightProgressionManager
{
	public RData ClayProgression;
    public RData AxlProgression;
    public RData AaronProgression;
    public RData LanceProgression;
    public RData MacyProgression;
	private ProgressionManager mProgressionManager;


	/// <summary>
	/// Indexed by (int)EKnightType, so the enum values are taken as 0 to 4; the array is sized for
	/// five knights.
	/// </summary>
	public KnightProgressionInfo[] m_CurrentKnightProgressionByKnightType = new KnightProgressionInfo[5];


	/// <summary>
	/// Holds the resource with each knight's full level table, indexed the same way and filled by
	/// Init.
	/// </summary>
	private RData[] mCompleteKnightProgressionByKnightType = new RData[5];
	
	public event Action<EKnightType>    OnKnightProgressionUpdateCompleted;
	public event Action                 OnAllKnightProgressionUpdateCompleted;


	/// <summary>
	/// Must run before any update. The ClearCurrentProgression call here replaces all five entries
	/// with uninitialised ones.
	/// </summary>
	public void Init(ProgressionManager progressionManager)
	{
		mProgressionManager = progressionManager;
        progressionManager.OnTeamlevelUp += OnTeamLevelUp;

        ClearCurrentProgression();
        
        mCompleteKnightProgressionByKnightType[(int)EKnightType.Clay]      = ClayProgression;
        mCompleteKnightProgressionByKnightType[(int)EKnightType.Axl]       = AxlProgression;
        mCompleteKnightProgressionByKnightType[(int)EKnightType.Aaron]     = AaronProgression;
        mCompleteKnightProgressionByKnightType[(int)EKnightType.Lance]     = LanceProgression;
        mCompleteKnightProgressionByKnightType[(int)EKnightType.Macy]      = MacyProgression;

    }
	
	public void Dispose()
	{
	    mProgressionManager.OnTeamlevelUp -= OnTeamLevelUp;
	}
	
    public void ClearCurrentProgression()
    {
        for (int knightTypeIndex = 0; knightTypeIndex < m_CurrentKnightProgressionByKnightType.Length; knightTypeIndex++)
        {
            KnightProgressionInfo info = new KnightProgressionInfo();
            m_CurrentKnightProgressionByKnightType[knightTypeIndex] = info;
            // The knight type set here is what UpdateKnightAllKnightProgressionData passes on, so
            // entry i always loads knight i.
            m_CurrentKnightProgressionByKnightType[knightTypeIndex].m_KnightType = (EKnightType)knightTypeIndex;
        }
    }

    /// <summary>
    /// Returns at once; OnKnightProgressionUpdateCompleted signals when the knight's data is ready.
    /// </summary>
    public void UpdateKnightProgressionDataFromTeamLevelAsync(EKnightType aKnightType)
    {
        mProgressionManager.StartCoroutine(LoadAndUpdateKnightProgressionData(aKnightType));
    }


    public void UpdateAllKnightProgressionDataFromTeamLevelAsync()
    {
        mProgressionManager.StartCoroutine(UpdateKnightAllKnightProgressionData());
    }

    /// <summary>
    /// Copies the current level's stats. Before a load completes, these are the values of a freshly
    /// constructed KnightLevelProgression.
    /// </summary>
    public void UpdateKnightStatsFromKnightProgressionData(CharacterStats   aKnightStats, EKnightType aKnightType)
    {
        KnightProgressionInfo data = m_CurrentKnightProgressionByKnightType[(int)aKnightType];
	    KnightLevelProgression lProgressionData = data.CurrentLevelProgression;
	    
    	aKnightStats.Level              = lProgressionData.Level;
    	aKnightStats.MaxHP              = lProgressionData.HP;
    	aKnightStats.AttackPower        = lProgressionData.Attack;
    	aKnightStats.Defense            = lProgressionData.Defense;
    	aKnightStats.CriticalChance     = lProgressionData.CriticalChance;
    	aKnightStats.Speed              = lProgressionData.Speed;
    }

    public KnightProgressionInfo GetKnightProgression(EKnightType aKnightType)
    {
        return m_CurrentKnightProgressionByKnightType[(int)aKnightType];
    }

    #region Event Listener

    /// <summary>
    /// The new level itself is unused, because each update reads the level index from
    /// CharacterLevelManager.
    /// </summary>
    private void OnTeamLevelUp(int aNewLevel)
    {
        UpdateAllKnightProgressionDataFromTeamLevelAsync();
    }

    #endregion

    #region Private
	
	/// <summary>
	/// Waits for the resource only when it is not already loaded. It then copies the level data and
	/// calls Dispose on the resource before raising the per-knight event.
	/// </summary>
	private IEnumerator LoadAndUpdateKnightProgressionData(EKnightType aKnightType)
	{
        int knightIndex = (int)aKnightType;
        RData knightCompleteProgression = mCompleteKnightProgressionByKnightType[knightIndex];
        if (!knightCompleteProgression.IsLoaded)
	    {
	        yield return knightCompleteProgression.Load();
	    }
	    
	    UpdateKnightProgressionData(knightIndex, knightCompleteProgression.target as KnightProgressionTable);
	    knightCompleteProgression.Dispose();
	    
	    if (OnKnightProgressionUpdateCompleted != null)
	    {
            OnKnightProgressionUpdateCompleted(aKnightType);
	    }
	}
	
	/// <summary>
	/// Example: with character level index 4, the knight gets entries 4 and 5. At the maximum
	/// character level both point at entry 4, so next equals current.
	/// </summary>
	private void UpdateKnightProgressionData(int aKnightIndex, KnightProgressionTable aProgressionTable)
    {
	    int curLevelIndex = CharacterLevelManager.Instance.CharacterLevelIndex;
	    KnightProgressionInfo knightProgressionInfo = m_CurrentKnightProgressionByKnightType[aKnightIndex];
	    KnightLevelProgression currentLevelProgression = aProgressionTable[curLevelIndex];
	    
	    KnightLevelProgression nextLevelProgression = currentLevelProgression;
	    if (!CharacterLevelManager.Instance.IsMaxCharacterLevel)
	    {
    	    nextLevelProgression = aProgressionTable[curLevelIndex + 1];
	    }
	    
	    knightProgressionInfo.InitLevelProgression(currentLevelProgression, nextLevelProgression, (EKnightType)aKnightIndex);
    }

    #endregion

    #region Coroutines

	/// <summary>
	/// Each yield return waits for the nested coroutine, so knights load one at a time in array
	/// order. The all-done event fires only after the last knight has loaded.
	/// </summary>
	private IEnumerator UpdateKnightAllKnightProgressionData()
	{
	    for (int i = 0; i < m_CurrentKnightProgressionByKnightType.Length; ++i)
	    {
	        yield return mProgressionManager.StartCoroutine(LoadAndUpdateKnightProgressionData(m_CurrentKnightProgressionByKnightType[i].m_KnightType));
	    }
        if (OnAllKnightProgressionUpdateCompleted != null)
        {
            OnAllKnightProgressionUpdateCompleted();
        }
    }

    #endregion
}
