/*
 * Describes one hit: damage already scaled by the hitter, strength, crit and miss flags, effect
 * and sound names, and optional per-colour damage modifiers. The modifier list is created on the
 * first add, and the two total methods return 0 while it is still null.
 */
using System.Collections.Generic;
using FrimaEngine;

public class HitData
{
	public int					Damage;
	public CharacterController 	Hitter;
	public EHitStrength			HitStrength = EHitStrength.WEAK;
	public bool					CanMiss;
	public bool					IsCrit;
	public string				FxPoolName = "CombatGeneric";
	public RData 				HitFX;
	public string 				HitSoundName = string.Empty;
	public bool 				IsDirect = true;

	public EPowerColor m_PowerColor;	
	public List<PowerColorDamageModifier> PowerColorDamageModifierList;

	/// <summary>
	/// The cast truncates toward zero: 10 damage with a 1.25 multiplier gives 12.5, stored as 12. A
	/// null or destroyed hitter fails Unity's bool check and leaves the damage unscaled.
	/// </summary>
	public HitData(int aDamage, CharacterController aHitter, EPowerColor aPowerColor = 0)
	{
		if (aHitter)
		{
			Damage = (int)(aDamage * aHitter.GetDamageMultiplier());
		}
		else
		{
			Damage = aDamage;
		}
		Hitter = aHitter;
		m_PowerColor = aPowerColor;
	}

	/// <summary>
	/// Duplicates are kept; two entries of the same colour are both summed by the total methods.
	/// </summary>
	public void AddPowerColorDamageModifier(EPowerColor aPowerColor, int aDamageModifier)
	{
		if (PowerColorDamageModifierList == null)
		{
			PowerColorDamageModifierList = new List<PowerColorDamageModifier>();
		}
		PowerColorDamageModifierList.Add(new PowerColorDamageModifier(aPowerColor, aDamageModifier));
	}

	public void AddPowerColorDamageModifier(PowerColorDamageModifier aModifier)
	{
		if (PowerColorDamageModifierList == null)
		{
			PowerColorDamageModifierList = new List<PowerColorDamageModifier>();
		}
		
		PowerColorDamageModifierList.Add(aModifier);
	}

	/// <summary>
	/// Sums only entries whose colour matches; for example, modifiers (Red 5, Blue 3, Red 2) give 7
	/// for Red and 0 for a colour with no entries.
	/// </summary>
	public int GetTotalPowerColorDamageModifierForColor(EPowerColor aPowerColor)
	{
		int lTotalDamageModifier = 0;
		if (PowerColorDamageModifierList != null)
		{
			foreach (PowerColorDamageModifier lModifier in PowerColorDamageModifierList)
			{
				if (lModifier.Color == aPowerColor)
				{
					lTotalDamageModifier += lModifier.DamageModifier;
				}
			}
		}
		return lTotalDamageModifier;
	}

	/// <summary>
	/// Ignores colour; the same example list gives 10.
	/// </summary>
	public int GetTotalPowerColorDamageModifierForAllColor()
	{
		int lTotalDamageModifier = 0;
		if (PowerColorDamageModifierList != null)
		{
			foreach (PowerColorDamageModifier lModifier in PowerColorDamageModifierList)
			{
					lTotalDamageModifier += lModifier.DamageModifier;
			}
		}
		return lTotalDamageModifier;
	}

	public class PowerColorDamageModifier
	{
		public EPowerColor Color;
		public int DamageModifier;

		public PowerColorDamageModifier(EPowerColor aColor, int aDamageModifier)
		{
			Color = aColor;
			DamageModifier = aDamageModifier;
		}
	}
}
