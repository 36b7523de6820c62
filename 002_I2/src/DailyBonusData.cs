/*
 * Holds the daily bonus settings asset: the wait time, weighted real and fake loot tables, and
 * tutorial dialog lines. GiveRealLoot and GetFakeLoot share one weighted pick. The real one also
 * credits the wallet or unlocks a blueprint, while the fake one only fills in a result for
 * display. Currency amounts are scaled by team level. A pick that yields no reward falls back to a
 * memory bit amount.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;
using System;

public class DailyBonusData : ScriptableObject
{
	public TimeSpanExposed m_DailyBonusWaitTime;

	public List<DailyBonusLoot> m_DailyBonusLoot = new List<DailyBonusLoot>();

	public List<DailyBonusLoot> m_DailyBonusFakeLoot = new List<DailyBonusLoot>();

    public List<DialogTextData> m_DailyBonusDialog = new List<DialogTextData>();

	public TimeSpan DailyBonusWaitTime
	{
		get
		{
			// Built fresh on each read from the exposed fields, which default to 8 hours.
			return new TimeSpan(m_DailyBonusWaitTime.m_Hours, m_DailyBonusWaitTime.m_Minutes, m_DailyBonusWaitTime.m_Seconds);
		}
	}

	public DailyBonusLoot GiveRealLoot()
	{
		return GiveLoot(m_DailyBonusLoot, true);
	}

	public DailyBonusLoot GetFakeLoot()
	{
		return GiveLoot(m_DailyBonusFakeLoot, false);
	}

	private DailyBonusLoot GiveLoot(List<DailyBonusLoot> aDailyBonusLoot,bool aRealLoot)
	{
		//Calculate total weight of all available items
		float totalWeight = 0f;

		for(int i = 0;i < aDailyBonusLoot.Count;++i)
		{
			totalWeight += aDailyBonusLoot[i].m_DropWeight;
		}

		//Calculate a value between 0 and the total weight.
		float targetWeight = UnityEngine.Random.value * totalWeight;

		//Check the loot that has this total weight
		DailyBonusLoot dailyBonusLoot = new DailyBonusLoot();

		float checkWeight = 0f;

		for(int i = 0;i < aDailyBonusLoot.Count;++i)
		{
			checkWeight += aDailyBonusLoot[i].m_DropWeight;
			// Cumulative weights map the roll onto an entry: with weights 1 and 3 the total is 4,
			// and a target of 2.0 skips the first entry at 1 and picks the second at 4.
			if(checkWeight > targetWeight)
			{
				// The picked entry is the list's own object, so the m_QuantityGiven written below
				// is stored on it and that same object is returned.
				dailyBonusLoot = aDailyBonusLoot[i];
				break;
			}
		}
        bool lRewardDone = false;
		//Give loot
		if(dailyBonusLoot.m_ItemType == EItemType.Currency)
		{
			dailyBonusLoot.m_QuantityGiven = UnityEngine.Random.Range(dailyBonusLoot.m_Quantity.Min,dailyBonusLoot.m_Quantity.Max);
			//scale based on teamlevel
			dailyBonusLoot.m_QuantityGiven *= MonoSingleton<ProgressionManager>.Instance.TeamLevel;
			if(aRealLoot)
			{
                MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(dailyBonusLoot.m_CurrencyType, dailyBonusLoot.m_QuantityGiven, EEconomyEventLocation.DailyBonusCompletion);
			}
		    lRewardDone = true;
		}
		else
		{
			// A blueprint reward always counts as a quantity of one.
			dailyBonusLoot.m_QuantityGiven = 1;
			//give the first blueprint not already unlocked
			for(int i = 0;i < dailyBonusLoot.m_BluePrintList.Count;++i)
			{
				Blueprint lBlueprint = dailyBonusLoot.m_BluePrintList[i].target as Blueprint;

				if(!MonoSingleton<InventoryManager>.Instance.IsBlueprintAlreadyUnlocked(lBlueprint))
				{
					if(aRealLoot)
					{
                        MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(lBlueprint, EEconomyEventLocation.DailyBonusCompletion);
					}
                    lRewardDone = true;
					break;
				}
			}
		}

        // This also covers a blueprint entry with an empty list.
        if(!lRewardDone)
        {
            //if every blueprint was already unlocked, give the default reward
            dailyBonusLoot = new DailyBonusLoot();

            dailyBonusLoot.m_ItemType = EItemType.Currency;
            dailyBonusLoot.m_CurrencyType = ECurrencyType.MemoryBit;
            // The integer Range excludes its maximum, so the roll is 400 to 499; at team level 3 a
            // roll of 450 gives 1350.
            dailyBonusLoot.m_QuantityGiven = UnityEngine.Random.Range(400,500);
            //scale based on teamlevel
            dailyBonusLoot.m_QuantityGiven *= MonoSingleton<ProgressionManager>.Instance.TeamLevel;
            if(aRealLoot)
            {
                MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, dailyBonusLoot.m_QuantityGiven, EEconomyEventLocation.DailyBonusCompletion);
            }
        }

        return dailyBonusLoot;
    }
}

[Serializable]
public class DailyBonusLoot
{
	public float m_DropWeight;

	public EItemType m_ItemType;

	public ECurrencyType m_CurrencyType;

	public RangeInt m_Quantity;

	/// <summary>
	/// Filled in when loot is picked, not authored.
	/// </summary>
	[HideInInspector]
	public int m_QuantityGiven;

	public List<RData> m_BluePrintList = new List<RData>();
}

[Serializable]
public class TimeSpanExposed
{
	public int m_Hours = 8;
	public int m_Minutes;
	public int m_Seconds;
}
