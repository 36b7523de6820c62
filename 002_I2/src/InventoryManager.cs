using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;

/// <summary>
/// The player's inventory: the powers equipped in the battle slots, the wallet and the stacks of
/// blueprints. It is kept in the save as InventoryData (ToInventoryData; SaveManager applies a
/// loaded one through SetPowerAtIndex, Wallet and AddBlueprintToInventory after Clear).
/// A blueprint stack is identified by its type, knight and slot (or vehicle part), so blueprints
/// read from the save stack with the design assets.
/// </summary>
public class InventoryManager : MonoSingleton<InventoryManager>
{
	#region Fields
	private const int EQUIPPED_POWER_SLOT_COUNT = 3;

	// Cheat: equipment upgrades cost and last almost nothing.
	public bool m_CheatUpgradeFast = false;

	private EPower[] mEquippedPowers = new EPower[EQUIPPED_POWER_SLOT_COUNT];
	private List<BlueprintData> mBlueprints = new List<BlueprintData>();
	private Wallet mWallet;
	#endregion

	protected override void Init()
	{
		mWallet = new Wallet();
		mWallet.Init();
	}

	public Wallet Wallet
	{
		get
		{
			if (mWallet == null)
			{
				Init();
			}
			return mWallet;
		}
	}

	/// <summary>
	/// Empties the slots, the blueprints and the wallet. The Wallet object and its listeners stay.
	/// </summary>
	public void Clear()
	{
		ClearEquipedPower();
		mBlueprints.Clear();
		Wallet.SetEarnedCurrencyByType(ECurrencyType.MemoryBit, 0);
		Wallet.SetSpentCurrencyByType(ECurrencyType.MemoryBit, 0);
	}

	public InventoryData ToInventoryData()
	{
		InventoryData lData = new InventoryData();
		lData.m_EarnedMemoryBits = Wallet.GetEarnedCurrencyByType(ECurrencyType.MemoryBit);
		lData.m_SpentMemoryBits = Wallet.GetSpentCurrencyByType(ECurrencyType.MemoryBit);
		lData.m_EquippedPowerList = (EPower[])mEquippedPowers.Clone();
		lData.m_BlueprintData = new List<BlueprintData>(mBlueprints);
		return lData;
	}

	#region Powers
	public ReadOnlyCollection<EPower> GetEquippedPowers()
	{
		return System.Array.AsReadOnly(mEquippedPowers);
	}

	/// <summary>Indexes past the slots are ignored (callers fill slots from longer lists).</summary>
	public void SetPowerAtIndex(int aIndex, EPower aPower)
	{
		if (aIndex >= 0 && aIndex < mEquippedPowers.Length)
		{
			mEquippedPowers[aIndex] = aPower;
		}
	}

	public EPower GetPowerAtIndex(int aIndex)
	{
		return (aIndex >= 0 && aIndex < mEquippedPowers.Length) ? mEquippedPowers[aIndex] : EPower.NONE;
	}

	public void ClearEquipedPower()
	{
		for (int i = 0; i < mEquippedPowers.Length; i++)
		{
			mEquippedPowers[i] = EPower.NONE;
		}
	}

	public bool IsPowerEquipped(EPower aPower)
	{
		return aPower != EPower.NONE && GetEquippedPowerIndex(aPower) >= 0;
	}

	public int GetEquippedPowerIndex(EPower aPower)
	{
		return System.Array.IndexOf(mEquippedPowers, aPower);
	}

	public void SwapPower(int aIndexA, int aIndexB)
	{
		EPower lPower = GetPowerAtIndex(aIndexA);
		SetPowerAtIndex(aIndexA, GetPowerAtIndex(aIndexB));
		SetPowerAtIndex(aIndexB, lPower);
	}

	/// <summary>The first unlocked power that is not equipped, NONE when there is none.</summary>
	public EPower GetNextAvailablePower()
	{
		foreach (EPower lPower in ProgressionManager.PowerProgressionManager.UnlockedPower)
		{
			if (!IsPowerEquipped(lPower))
			{
				return lPower;
			}
		}
		return EPower.NONE;
	}
	#endregion

	#region Blueprints
	private static int GetSlot(Blueprint aBlueprint)
	{
		EquipmentBlueprint lEquipment = aBlueprint as EquipmentBlueprint;
		if (lEquipment != null)
		{
			return (int)lEquipment.m_SlotType;
		}
		VehicleBlueprint lVehicle = aBlueprint as VehicleBlueprint;
		return lVehicle != null ? (int)lVehicle.m_VehiclePartType : -1;
	}

	private int GetStackIndex(EBlueprintType aType, EKnightType aKnight, int aSlot)
	{
		return mBlueprints.FindIndex(b => b.m_Blueprint != null && b.m_Blueprint.m_BlueprintType == aType && b.m_Blueprint.m_Knight == aKnight && GetSlot(b.m_Blueprint) == aSlot);
	}

	private int GetStackIndex(Blueprint aBlueprint)
	{
		return GetStackIndex(aBlueprint.m_BlueprintType, aBlueprint.m_Knight, GetSlot(aBlueprint));
	}

	private int GetStackCount(int aIndex)
	{
		return aIndex < 0 ? 0 : mBlueprints[aIndex].m_StackCount;
	}

	public void AddBlueprintToInventory(Blueprint aBlueprint, EEconomyEventLocation aLocation)
	{
		if (aBlueprint == null)
		{
			return;
		}
		int lIndex = GetStackIndex(aBlueprint);
		BlueprintData lData = lIndex < 0 ? new BlueprintData { m_Blueprint = aBlueprint } : mBlueprints[lIndex];
		lData.m_StackCount++;
		if (lIndex < 0)
		{
			mBlueprints.Add(lData);
		}
		else
		{
			mBlueprints[lIndex] = lData;
		}
		if (aLocation != EEconomyEventLocation.LoadSaveGame)
		{
			AnalyticsManager.EconomyAnalytics.LogAddItemToInventory(aBlueprint.m_ItemName, aLocation);
		}
	}

	public bool IsBlueprintStackFull(Blueprint aBlueprint)
	{
		aBlueprint.UpdateMaxStackSize();
		return GetStackCount(GetStackIndex(aBlueprint)) >= aBlueprint.m_MaxStackSize;
	}

	/// <summary>Held in the inventory, or, for a vehicle part, already built.</summary>
	public bool IsBlueprintAlreadyUnlocked(Blueprint aBlueprint)
	{
		if (GetStackCount(GetStackIndex(aBlueprint)) > 0)
		{
			return true;
		}
		VehicleBlueprint lVehicle = aBlueprint as VehicleBlueprint;
		return lVehicle != null && MonoSingleton<ProgressionManager>.Instance.GarageProgression.IsVehiclePartBuildedForKnight(lVehicle.m_VehiclePartType, lVehicle.m_Knight);
	}

	public int GetBlueprintCountForKnightEquipmentSlot(EKnightType aKnight, EBlueprintEquipmentSlotType aSlot)
	{
		return GetStackCount(GetStackIndex(EBlueprintType.Equipment, aKnight, (int)aSlot));
	}

	public int GetBlueprintCountForVehiculeSlot(EKnightType aKnight, EBlueprintVehiclePartType aPart)
	{
		return GetStackCount(GetStackIndex(EBlueprintType.Vehicle, aKnight, (int)aPart));
	}

	public bool ConsumeBlueprintForKnightEquipmentSlot(EKnightType aKnight, EBlueprintEquipmentSlotType aSlot, int aCount)
	{
		return Consume(GetStackIndex(EBlueprintType.Equipment, aKnight, (int)aSlot), aCount);
	}

	/// <summary>A vehicle part is upgraded with a full stack of its blueprints.</summary>
	public bool ConsumeBlueprintForVehiculeSlot(EKnightType aKnight, EBlueprintVehiclePartType aPart)
	{
		int lIndex = GetStackIndex(EBlueprintType.Vehicle, aKnight, (int)aPart);
		return lIndex >= 0 && Consume(lIndex, mBlueprints[lIndex].m_Blueprint.m_MaxStackSize);
	}

	/// <summary>Takes aCount from the stack; nothing is taken when it holds fewer.</summary>
	private bool Consume(int aIndex, int aCount)
	{
		if (aIndex < 0 || mBlueprints[aIndex].m_StackCount < aCount)
		{
			return false;
		}
		BlueprintData lData = mBlueprints[aIndex];
		lData.m_StackCount -= aCount;
		if (lData.m_StackCount <= 0)
		{
			mBlueprints.RemoveAt(aIndex);
		}
		else
		{
			mBlueprints[aIndex] = lData;
		}
		return true;
	}
	#endregion
}
