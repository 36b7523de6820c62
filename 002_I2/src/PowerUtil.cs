/*
 * Keeps a static registry of PowerData and turns per-color family levels into stat bonuses.
 * AddPower fills the registry lists and the shield-border lookup. The filtering getters select
 * registered powers by release date against UnbiasedTime, by unlock state from
 * PowerProgressionManager and by color, and all of them exclude BonusPowerData. Each stat getter
 * first calls UpdateBonusLevel, which recomputes that color's four cached bonuses from
 * CharacterLevelManager, so results follow the current family level. The VO helpers build
 * per-language resource paths and bundle keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;

public class PowerUtil
{
	public const string c_PowerPoolName = FXManager.POWER_POOL_GROUP_NAME;
	public const string DEFAULT_FX_POOL_NAME = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME;
    /// <summary>
    /// Duplicate border IDs overwrite, so the last power registered with an ID wins lookups.
    /// </summary>
    static Dictionary<string, PowerData>    	mPowerDataByShieldBorderID  = new Dictionary<string, PowerData>();
	static List<PowerData>					mBasicPower					= new List<PowerData>();
	static List<PowerData>					mAllPower					= new List<PowerData>();
	
	/// <summary>
	/// Per-color caches: the damage entry is a multiplier around 1, and the other three are
	/// fractions added to or subtracted from a base value.
	/// </summary>
	static Dictionary<EPowerColor, float>		mDamageBonus  				= new Dictionary<EPowerColor, float>();
	static Dictionary<EPowerColor, float>		mDurationBonus				= new Dictionary<EPowerColor, float>();
	static Dictionary<EPowerColor, float>		mRechargeRateBonus			= new Dictionary<EPowerColor, float>();
	static Dictionary<EPowerColor, float>		mEffectBonus				= new Dictionary<EPowerColor, float>();

	public static event Action< PowerData > OnPowerDataModifiedEvent;
	
	#region Init
	
	public static void	AddPower(EPower aPower, PowerData aPowerData)
	{
		// Every call appends to both mAllPower and mBasicPower, so the two lists hold the same
		// entries in registration order.
		mAllPower.Add(aPowerData);
        
        // A power with an empty primary border ID has its additional IDs registered only when it
        // is ALL_UNRELEASED_POWER.
        if (aPowerData.ShieldBorderID != string.Empty)
        {
            mPowerDataByShieldBorderID[aPowerData.ShieldBorderID] = aPowerData;
			AddAdditionalBorderId(aPowerData);
        }
		else if(aPower == EPower.ALL_UNRELEASED_POWER)
		{
			AddAdditionalBorderId(aPowerData);
		}
		
		mBasicPower.Add(aPowerData);
		// Fills this color's bonus caches at registration, which queries CharacterLevelManager.
		UpdateBonusLevel(aPowerData.PowerColor);
	}
	
	public static void	AddAdditionalBorderId(PowerData aPowerData)
	{
		if(aPowerData.AdditionnalShieldBorderID != null)
		{
			foreach (string lBorderID in aPowerData.AdditionnalShieldBorderID)
			{
				mPowerDataByShieldBorderID[lBorderID] = aPowerData;
			}
		}
	}

	public static RData GetPowerVOSoundBank( PowerData aPowerData )
	{
		// The path uses "Powers/" while the bundle keys below use "Power/". The name appends the
		// current language code, so an ID Foo in English gives FooVO_en.
		string        PowerVoSoundBankPath = "Powers/"+aPowerData.PowerNameID +"/"+ "VO" ;
		string        PowerVoSoundBankName = aPowerData.PowerNameID + "VO_" + I2.Loc.LocalizationManager.CurrentLanguageCode ;
		RData         VOSoundBank = new RData( PowerVoSoundBankPath, PowerVoSoundBankName, typeof( GameObject ) );
		// Only logs when the bank is missing; the empty RData is still returned to the caller.
		if ( RData.IsNullOrEmpty( VOSoundBank ) )
		{
			Debug.LogError( "PowerUtil::GetPowerVOSoundBank, No power VO : soundBankVOPath: "+PowerVoSoundBankPath+ " soundBankVOName: "+PowerVoSoundBankName );
		}
		return VOSoundBank ;
	}

	public static string GetPowerBundleVOKey( PowerData aPowerData )
	{
		// ClosePowerBundles builds the same string inline, so the two formats must stay identical
		// for the keys to match.
		return "Power/" + aPowerData.PowerNameID + "/VO/" + I2.Loc.LocalizationManager.CurrentLanguageCode;
	}

	
	#endregion
	public static PowerData  GetPowerDataByCollectionID( int CollectionID )
	{
		return null;
	}

	public static void  ClosePowerBundles( PowerData aPowerData )
	{
		AssetBundleManager lManager = MonoSingleton<AssetBundleManager>.Instance;
		string        PowerVoSoundBankAssetBundleKey = "Power/" + aPowerData.PowerNameID + "/VO/" + I2.Loc.LocalizationManager.CurrentLanguageCode;
		lManager.CloseBundle( PowerVoSoundBankAssetBundleKey );
	}

	public static PowerData GetPowerData(EPower aPower)
	{
		PowerData   lreturnValue = EPowerMap.GetPowerData( aPower );
		// When EPowerMap has no entry for the power, this logs an error and returns null.
		if ( lreturnValue == null) 
		{
			Debug.LogError( aPower.ToString()+ " Not in EPowerMap");
		}
		return lreturnValue;
	}
	
	public static Texture2D	GetPowerShieldTexture(EPower aPower)
	{
		PowerData   lPowerData = GetPowerData(aPower);
		RData					lTexture_RData = lPowerData.PowerShieldTexture;
		// The as cast yields null when the resource target is not a Texture2D.
		return lTexture_RData.target as Texture2D;
	}
	
	#region Getter
	
	public static PowerData	GetByShieldBorderID( string aID )
	{
		// Unknown IDs return null instead of throwing.
		if ( mPowerDataByShieldBorderID.ContainsKey( aID ) )
		{
			return mPowerDataByShieldBorderID[ aID ];
		}
		else
		{
			return null;
		}
	}
	
	public static List<PowerData> GetBasicPower()
	{
		// Returns the live list, not a copy, so changes a caller makes alter the registry;
		// GetAllPower does the same.
		return mBasicPower;
	}
	
	public static List<PowerData> GetAllUnlockedReleasedPower()
	{
		List<PowerData>				lReturnValue	= new List<PowerData>();
		PowerProgressionManager 	lProgressionManagerPower = ProgressionManager.PowerProgressionManager;
		
		for(int i = 0; i < mAllPower.Count; ++i)
		{
			EPower 	lPower = mAllPower[i].PowerID;

			// The result keeps registration order; unlike GetAllReleasedPower, it is not sorted.
			if( lProgressionManagerPower.IsPowerUnlocked(lPower) && IsPowerReleased( lPower ) && ! (mAllPower[i] is BonusPowerData))
			{	
				lReturnValue.Add( mAllPower[i] );
			}
		}
		
		return lReturnValue;
	}
	
	public static List<PowerData> GetAllPower()
	{
		return mAllPower;
	}

	public static List<PowerData> GetAllReleasedPower()
	{
		List<PowerData>				lReturnValue	= new List<PowerData>();
		
		for(int i = 0; i < mAllPower.Count; ++i)
		{
			EPower 	lPower = mAllPower[i].PowerID;
			if( IsPowerReleased( lPower ) && ! (mAllPower[i] is BonusPowerData))
			{	
				lReturnValue.Add( mAllPower[i] );
			}
		}

		// Sorting a copied array with PowerData.CompareTo produces a new list and leaves mAllPower
		// in registration order.
		PowerData[]	lUnorderedPowerDataList = lReturnValue.ToArray();
		Array.Sort( lUnorderedPowerDataList, delegate ( PowerData i1, PowerData i2 )
		{ 
			return i1.CompareTo( i2 );
			}
		);
		return new List<PowerData>( lUnorderedPowerDataList );
	}
	
	public static List<PowerData>	GetReleasedPowerByColor(EPowerColor aColor)
	{
		List<PowerData>				lReturnValue	= new List<PowerData>();
		
		for(int i = 0; i < mAllPower.Count; ++i)
		{
			EPower 	lPower = mAllPower[i].PowerID;
			if(mAllPower[i].PowerColor == aColor && IsPowerReleased( lPower ) && ! (mAllPower[i] is BonusPowerData))
			{	
				lReturnValue.Add( mAllPower[i] );
			}
		}
		
		return lReturnValue;
	}

	public static List<PowerData>	GetUnlockedReleasedPowerByColor(EPowerColor aColor)
	{
		List<PowerData>				lReturnValue	= new List<PowerData>();
		PowerProgressionManager 	lProgressionManagerPower = ProgressionManager.PowerProgressionManager;
		
		//Get all unlocked and released power
		for(int i = 0; i < mAllPower.Count; ++i)
		{
			EPower 	lPower = mAllPower[i].PowerID;
			if(mAllPower[i].PowerColor == aColor && lProgressionManagerPower.IsPowerUnlocked(lPower) && IsPowerReleased( lPower ) && ! (mAllPower[i] is BonusPowerData))
			{	
				lReturnValue.Add( mAllPower[i] );
			}
		}
		
		return lReturnValue;
	}
	
	public static int GetDamage(int aPowerBaseDommage, float aAttackPowerPercent, EPowerColor aPowerColor)
	{
		// Needs a controlled knight in CombatManager; attack power is that knight's stat plus its
		// equipment bonus for its knight type.
		KnightController	lKnightController			= CombatManager.Instance.GetControlledKnight();
		KnightEquipmentProgressionManager	lManager	= ProgressionManager.Instance.EquipmentProgression;
		int					lEquipementBonus			= lManager.GetEquipmentAttackPowerBonus( lKnightController.GetKnightType() );
		int					lAttackPower				= lEquipementBonus + lKnightController.Stats.AttackPower;
		
		UpdateBonusLevel(aPowerColor);
		float 		lMathsDamage = (float)lAttackPower * aAttackPowerPercent;
		
		// Example: base 100, attack power 50 and percent 0.5 give 100 + 25 = 125. At family level
		// 2 with Percent 0.1 the multiplier is 1.2, so the result is 150. The int cast truncates
		// toward zero.
		return (int)(( (float)aPowerBaseDommage + lMathsDamage) * mDamageBonus[aPowerColor]);
	}
	
	public static float	GetDuration(float aPreviousDuration, EPowerColor aPowerColor)
	{
		UpdateBonusLevel(aPowerColor);
		// Example: a duration bonus of 0.25 (level 1 with StarCount 4) turns 8 seconds into 8 + 2
		// = 10.
		return aPreviousDuration + mDurationBonus[aPowerColor] * aPreviousDuration;
	} 
	
	public static float GetRechargeRate(float aRechargeRate, EPowerColor aPowerColor)
	{
		UpdateBonusLevel(aPowerColor);
		return aRechargeRate + mRechargeRateBonus[aPowerColor] * aRechargeRate;
	}
	
	public static float	GetEffect(float aPreviousEffect, EPowerColor aPowerColor)
	{
		UpdateBonusLevel(aPowerColor);
		return aPreviousEffect + mEffectBonus[aPowerColor] * aPreviousEffect;
	}
	
	public static float	GetNegatifEffect(float aPreviousEffect, EPowerColor aPowerColor)
	{
		UpdateBonusLevel(aPowerColor);
		// Uses the same bonus as GetEffect but subtracts it: effect 8 with bonus 0.25 gives 6, and
		// a bonus above 1 gives a negative result.
		return aPreviousEffect - mEffectBonus[aPowerColor] * aPreviousEffect;
	}
	
	public static float	GetPowerDamageBonus(EPowerColor aPowerColor)
	{
		return PowerUtil.GetPowerDamageBonus(CharacterLevelManager.Instance.GetPowerFamilyLevelsByColor(aPowerColor));
	}
	
	public static float	GetPowerDamageBonus(int aFamilyLevel)
	{
		PowerProgressionManager	lManager = ProgressionManager.PowerProgressionManager;
		// Level 0 gives exactly 1, leaving damage unchanged; each level adds Percent.
		return (float)aFamilyLevel * lManager.DamageStatsEnhances.Percent + 1.0f;
	}
	
	public static float GetPowerDurationBonus(EPowerColor aPowerColor)
	{
		return PowerUtil.GetPowerDurationBonus(CharacterLevelManager.Instance.GetPowerFamilyLevelsByColor(aPowerColor));
	}
	
	public static float GetPowerDurationBonus(int aFamilyLevel)
	{
		PowerProgressionManager	lManager = ProgressionManager.PowerProgressionManager;
		// Reaching StarCount levels gives 1.0, which doubles the base value in GetDuration.
		return (float)aFamilyLevel / (float)lManager.DurationStatsEnhances.StarCount;
	}
	
	public static float	GetPowerRechargeRateBonus(EPowerColor aPowerColor)
	{
		return PowerUtil.GetPowerRechargeRateBonus(CharacterLevelManager.Instance.GetPowerFamilyLevelsByColor(aPowerColor));
	}

	public static float	GetPowerRechargeRateBonus(int aFamilyLevel)
	{
		PowerProgressionManager	lManager = ProgressionManager.PowerProgressionManager;
		return (float)aFamilyLevel / (float)lManager.RechargeRateEnhances.StarCount;
	}

	public static float GetPowerEffectBonus(EPowerColor aPowerColor)
	{
		return PowerUtil.GetPowerEffectBonus(CharacterLevelManager.Instance.GetPowerFamilyLevelsByColor(aPowerColor));
	}
	
	public static float	GetPowerEffectBonus(int aFamilyLevel)
	{
		PowerProgressionManager	lManager = ProgressionManager.PowerProgressionManager;
		return (float)aFamilyLevel / (float)lManager.EffectEnhances.StarCount;
	}
	
	static void UpdateBonusLevel(EPowerColor aPowerColor)
	{
		// The ContainsKey checks below only make sure each key exists, and every entry is then
		// overwritten, so each call refreshes all four bonuses for the color from one family-level
		// query.
		int				lPowerFamilyLevel = CharacterLevelManager.Instance.GetPowerFamilyLevelsByColor(aPowerColor);
		
		if (!mDamageBonus.ContainsKey(aPowerColor))
			mDamageBonus.Add(aPowerColor, 0);
		mDamageBonus[aPowerColor] = PowerUtil.GetPowerDamageBonus(lPowerFamilyLevel);
		
		if (!mDurationBonus.ContainsKey(aPowerColor))
			mDurationBonus.Add(aPowerColor, 0);
		mDurationBonus[aPowerColor] = PowerUtil.GetPowerDurationBonus(lPowerFamilyLevel);
		
		if (!mRechargeRateBonus.ContainsKey(aPowerColor))
			mRechargeRateBonus.Add(aPowerColor, 0);
		mRechargeRateBonus[aPowerColor] = PowerUtil.GetPowerRechargeRateBonus(lPowerFamilyLevel);
		
		if (!mEffectBonus.ContainsKey(aPowerColor))
			mEffectBonus.Add(aPowerColor, 0);
		mEffectBonus[aPowerColor] = PowerUtil.GetPowerEffectBonus(lPowerFamilyLevel);
	}

	public static void PowerDataModified( PowerData a_PowerData )
	{
		if( OnPowerDataModifiedEvent != null)
		{
			OnPowerDataModifiedEvent(a_PowerData);
		}
	}
	
	#endregion
	
	#region properties
	
	public static int TotalStarCount
	{
		get
		{
			// Three stars per registered basic power; for example, 10 powers give 30.
			return mBasicPower.Count * 3;
		}
	}

	public static bool IsPowerReleased( EPower aPower )
	{
		// m_ReleaseDate is read as a Windows file time (100-nanosecond ticks since 1601 UTC). A
		// power counts as released from that instant on, judged by UnbiasedTime's current UTC.
		return UnbiasedTime.Instance.UtcNow().CompareTo(  DateTime.FromFileTimeUtc( GetPowerData( aPower ).m_ReleaseDate ) )  >= 0;
	}

	static List<PowerData> LoadPowerDataForEditor()
	{
		List<RData>	lPowerRDataList = EPowerMap.GetPowerRDataList();
		List<PowerData> lReturnValue = new List<PowerData>();
			
		// Walks the map's list backwards, so the result is in reverse order, and skips null or
		// empty entries; an entry whose target is not PowerData is added as null.
		for (int i = lPowerRDataList.Count - 1; i >= 0; --i)
		{
			if (!RData.IsNullOrEmpty(lPowerRDataList[i])) 
			{
				lReturnValue.Add(lPowerRDataList[i].target as PowerData);
			} 
		}

		return lReturnValue;
	}
	#endregion
}
