/*
 * Debug cheat section that adds blueprints and currency to the player's inventory. Each blueprint
 * handler walks one inspector-assigned list of RData and passes each target, cast to Blueprint, to
 * GiveBlueprint, which decides whether it is added. The four equipment handlers skip null list
 * entries. Every addition made here is logged with EEconomyEventLocation.CheatMenu.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class InventoryCheatPanel : CheatSectionPanel
{
	public List<RData> m_HelmetBluePrint;
	public List<RData> m_ShoulderBluePrint;
	public List<RData> m_ArmorBluePrint;
	public List<RData> m_WeaponBluePrint;
	public List<RData> m_ClayVehiculePart1Blueprint;
	public List<RData> m_ClayVehiculePart2Blueprint;
	public List<RData> m_ClayVehiculePart3Blueprint;
	public List<RData> m_LanceVehiculePart1Blueprint;
	public List<RData> m_LanceVehiculePart2Blueprint;
	public List<RData> m_LanceVehiculePart3Blueprint;
	public List<RData> m_MacyVehiculePart1Blueprint;
	public List<RData> m_MacyVehiculePart2Blueprint;
	public List<RData> m_MacyVehiculePart3Blueprint;

	public void OnGiveHelmetBlueprintsClick()
	{
		// Null list entries are skipped; the shoulder, armor and weapon handlers follow the same
		// pattern.
		for ( int i = 0; i < m_HelmetBluePrint.Count; ++i )
		{
			if ( m_HelmetBluePrint[i] != null )
			{
				GiveBlueprint( m_HelmetBluePrint[i].target as Blueprint );
			}
		}
	}

	public void OnGiveShoulderPadsBlueprintsClick()
	{
		for ( int i = 0; i < m_ShoulderBluePrint.Count; ++i )
		{
			if ( m_ShoulderBluePrint[i] != null )
			{
				GiveBlueprint( m_ShoulderBluePrint[i].target as Blueprint );
			}
		}
	}

	public void OnGiveArmorBlueprintsClick()
	{
		for ( int i = 0; i < m_ArmorBluePrint.Count; ++i )
		{
			if ( m_ArmorBluePrint[i] != null )
			{
				GiveBlueprint( m_ArmorBluePrint[i].target as Blueprint );
			}
		}
	}

	public void OnGiveWeaponBlueprintsClick()
	{
		for ( int i = 0; i < m_WeaponBluePrint.Count; ++i )
		{
			if ( m_WeaponBluePrint[i] != null )
			{
				GiveBlueprint( m_WeaponBluePrint[i].target as Blueprint );
			}
		}
	}

	/// <summary>
	/// Only sets InventoryManager's m_CheatUpgradeFast flag; its effect is decided by
	/// InventoryManager.
	/// </summary>
	public void IncreaseWaitTime()
	{
		InventoryManager.Instance.m_CheatUpgradeFast = true;
	}

	/// <summary>
	/// Adds 100000 MemoryBit currency per click.
	/// </summary>
	public void OnGive1kMemoryBitsClick()
	{
		InventoryManager.Instance.Wallet.AddCurrencyByType( ECurrencyType.MemoryBit, 100000, EEconomyEventLocation.CheatMenu );
	}
	
	/// <summary>
	/// Each vehicle part handler passes every blueprint in its list on, and GiveBlueprint then
	/// filters out parts already built.
	/// </summary>
	public void OnGiveClayVehiculePart1Blueprints()
	{
		for ( int i = 0; i < m_ClayVehiculePart1Blueprint.Count; ++i )
		{
			GiveBlueprint( m_ClayVehiculePart1Blueprint[i].target as Blueprint );
		}
	}

	public void OnGiveClayVehiculePart2Blueprints()
	{
		for ( int i = 0; i < m_ClayVehiculePart2Blueprint.Count; ++i )
		{
			GiveBlueprint( m_ClayVehiculePart2Blueprint[i].target as Blueprint );
		}
	}

	public void OnGiveClayVehiculePart3Blueprints()
	{
		for ( int i = 0; i < m_ClayVehiculePart3Blueprint.Count; ++i )
		{
			GiveBlueprint( m_ClayVehiculePart3Blueprint[i].target as Blueprint );
		}
	}

	public void OnGiveLanceVehiculePart1Blueprints()
	{
		for ( int i = 0; i < m_LanceVehiculePart1Blueprint.Count; ++i )
		{
			GiveBlueprint( m_LanceVehiculePart1Blueprint[i].target as Blueprint );
		}
	}

	public void OnGiveLanceVehiculePart2Blueprints()
	{
		for ( int i = 0; i < m_LanceVehiculePart2Blueprint.Count; ++i )
		{
			GiveBlueprint( m_LanceVehiculePart2Blueprint[i].target as Blueprint );
		}
	}
	
	public void OnGiveLanceVehiculePart3Blueprints()
	{
		for ( int i = 0; i < m_LanceVehiculePart3Blueprint.Count; ++i )
		{
			GiveBlueprint( m_LanceVehiculePart3Blueprint[i].target as Blueprint );
		}
	}
	
	public void OnGiveMacyVehiculePart1Blueprints()
	{
		for ( int i = 0; i < m_MacyVehiculePart1Blueprint.Count; ++i )
		{
			GiveBlueprint( m_MacyVehiculePart1Blueprint[i].target as Blueprint );
		}
	}
	
	public void OnGiveMacyVehiculePart2Blueprints()
	{
		for ( int i = 0; i < m_MacyVehiculePart2Blueprint.Count; ++i )
		{
			GiveBlueprint( m_MacyVehiculePart2Blueprint[i].target as Blueprint );
		}
	}

	public void OnGiveMacyVehiculePart3Blueprints()
	{
		for ( int i = 0; i < m_MacyVehiculePart3Blueprint.Count; ++i )
		{
			GiveBlueprint( m_MacyVehiculePart3Blueprint[i].target as Blueprint );
		}
	}

	/// <summary>
	/// Vehicle blueprints are added only while their part type is not yet built for the blueprint's
	/// knight, so parts already built are not handed out again. Any other blueprint must pass
	/// LootManager's equipment reward check. Blueprints failing either test are dropped without
	/// notice.
	/// </summary>
	private void GiveBlueprint( Blueprint aBlueprint )
	{
		if ( aBlueprint is VehicleBlueprint )
        {
            if(! ProgressionManager.GarageProgressionManager.IsVehiclePartBuildedForKnight( (aBlueprint as VehicleBlueprint).m_VehiclePartType, aBlueprint.m_Knight ))
            {
                InventoryManager.Instance.AddBlueprintToInventory( aBlueprint, EEconomyEventLocation.CheatMenu );
            }
        }
        else if(LootManager.Instance.IsValidEquipmentRewardBlueprint(aBlueprint))
        {
			InventoryManager.Instance.AddBlueprintToInventory( aBlueprint, EEconomyEventLocation.CheatMenu );
        }
	}
}
