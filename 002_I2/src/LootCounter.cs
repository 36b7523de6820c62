using UnityEngine;
using TMPro;
using FrimaEngine;

/// <summary>
/// Counts the shown number toward the target over m_TimeToDisplayLoot seconds, with an optional
/// tick sound.
/// </summary>
public class LootCounter : MonoBehaviour 
{
	public float m_TimeToDisplayLoot = 2.0f;
	public string m_SoundToPlay;
	
	private float m_LootDisplayTimer = 0.0f;
	private int m_TargetLoot = 0;
	private int m_DisplayedLoot = 0;
	private TextMeshProUGUI mLabel;
	
	public UITweener m_Tweener;

	void Update()
	{
		DisplayLoot();
	}

	/// <summary>
	/// Displays the loot.
	/// </summary>
	void DisplayLoot()
	{
		if(m_TargetLoot != m_DisplayedLoot)
		{
			// While the values differ and no label is present, this logs an error every frame.
			if(mLabel == null)
			{
				Debug.LogError("No label found on GameObject : " + this.gameObject);
				return;
			}
			
			if(m_Tweener != null)
			{
				m_Tweener.enabled = true;
			}
			
			if(m_LootDisplayTimer > 0)
			{
				if(m_TargetLoot > m_DisplayedLoot)
				{
					// Step = remaining gap / remaining time * frame time. A gap of 100 with 2 s
					// left and a 0.02 s frame gives 1. Truncation to 0 is raised to 1 so the count
					// always moves.
					int lLootToAdd = (int)((m_TargetLoot - m_DisplayedLoot) / m_LootDisplayTimer * Time.deltaTime);
					
					if(lLootToAdd == 0)
					{
						lLootToAdd = 1;
					}
					
					// Once the timer reaches zero or below, the next frame jumps straight to the
					// target.
					m_LootDisplayTimer -= Time.deltaTime;
					
					if(!string.IsNullOrEmpty(m_SoundToPlay))
					{
						// The sound plays on every counting frame, not once per change.
						MonoSingleton<AudioManager>.Instance.PlaySound(m_SoundToPlay);
					}
					
					// Clamped so one step never passes the target.
					if(m_DisplayedLoot + lLootToAdd > m_TargetLoot)
					{
						m_DisplayedLoot = m_TargetLoot;
					}
					else
					{
						m_DisplayedLoot += lLootToAdd;
					}
				}
				else
				{
					int lLootToRemove = (int)((m_DisplayedLoot - m_TargetLoot) / m_LootDisplayTimer * Time.deltaTime);
					
					if(lLootToRemove == 0)
					{
						lLootToRemove = 1;
					}
					
					m_LootDisplayTimer -= Time.deltaTime;
					
					if(!string.IsNullOrEmpty(m_SoundToPlay))
					{
						MonoSingleton<AudioManager>.Instance.PlaySound(m_SoundToPlay);
					}
					
					if(m_DisplayedLoot - lLootToRemove < m_TargetLoot)
					{
						m_DisplayedLoot = m_TargetLoot;
					}
					else
					{
						m_DisplayedLoot -= lLootToRemove;
					}
				}
			} 
			else 
			{
				m_DisplayedLoot = m_TargetLoot;
			}
			
			mLabel.text = m_DisplayedLoot.ToString();
			
			if(m_Tweener != null)
			{
				m_Tweener.enabled = false;
			}
		}
	}

	/// <summary>
	/// Adds the loot.
	/// </summary>
	/// <param name="aLootToAdd">A loot to add.</param>
	public void AddLoot(int aLootToAdd)
	{
		// Each call resets the timer to the full duration, so the counting stretches again from
		// the current value.
		m_TargetLoot += aLootToAdd;
		m_LootDisplayTimer = m_TimeToDisplayLoot;
	}
	
	/// <summary>
	/// Removes the loot.
	/// </summary>
	/// <param name="aLootToRemove">A loot to remove.</param>
	public void RemoveLoot(int aLootToRemove)
	{
		// There is no lower bound, so the target can go below zero.
		m_TargetLoot -= aLootToRemove;
		m_LootDisplayTimer = m_TimeToDisplayLoot;
	}

	/// <summary>
	/// Gets the target loot.
	/// </summary>
	/// <value>The target loot.</value>
	public int LootToAdd { get { return m_TargetLoot; } }
	
	/// <summary>
	/// Gets the displayed loot.
	/// </summary>
	/// <value>The displayed loot.</value>
	public int DisplayedLoot { get { return m_DisplayedLoot; } }
	
	/// <summary>
	/// Gets the loot display timer.
	/// </summary>
	/// <value>The loot display timer.</value>
	public float LootDisplayTimer { get { return m_LootDisplayTimer; } }
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		if (mLabel == null) 
		{
			mLabel = GetComponent<TextMeshProUGUI>();
		}
	}
	
	/// <summary>
	/// Init the specified aSoundToPlay.
	/// </summary>
	/// <param name="aSoundToPlay">A sound to play.</param>
	public void Init(string aSoundToPlay = null)
	{	
		mLabel = GetComponent<TextMeshProUGUI>();
		m_SoundToPlay = aSoundToPlay;
	}
	
	/// <summary>
	/// Sets the loot.
	/// </summary>
	/// <param name="aLootToSet">A loot to set.</param>
	public void SetLoot(int aLootToSet)
	{
		// Both values are set equal, so DisplayLoot sees no gap and shows no count animation.
		// mLabel must already be set by Awake or Init.
		m_DisplayedLoot = aLootToSet;
		m_TargetLoot = m_DisplayedLoot;
		
		mLabel.text = aLootToSet.ToString();
	}
}
