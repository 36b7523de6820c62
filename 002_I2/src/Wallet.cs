/*
 * Holds one CurrencyContainer per currency type, indexed by the enum value, and reports every add
 * or debit through OnWalletUpdate with the resulting balance. Init must run before any other call,
 * and Init gives a container only to the MemoryBit slot.
 */
using System;

/// <summary>
/// Wallet manages the economic info of the player, managing currency for all the
/// different currency type supported by the game
/// </summary>
public class Wallet
{
	private CurrencyContainer[ ] 	mEarnedCurrencyByCurrencyType;

	/// <summary>
	/// Receives the currency type and the balance after the change; a refused debit still fires it
	/// with the unchanged balance.
	/// </summary>
	public System.Action<ECurrencyType, int> OnWalletUpdate = null;

	public Wallet() 
	{
	}

	public void		Init()
	{
		// The array length is ECurrencyType.Count, so each enum value below Count maps to its own
		// slot.
		mEarnedCurrencyByCurrencyType = new CurrencyContainer[(int)ECurrencyType.Count];

		mEarnedCurrencyByCurrencyType[(int)ECurrencyType.MemoryBit] = new CurrencyContainer( );
	}

	public int		GetStoredCurrencyByType( ECurrencyType aType )
	{
		return mEarnedCurrencyByCurrencyType[(int)aType].GetStoredCurrency();
	}

	/// <summary>
	/// The setters overwrite the totals directly and do not fire OnWalletUpdate.
	/// </summary>
	public void		SetEarnedCurrencyByType( ECurrencyType aType, uint aValue )
	{
		mEarnedCurrencyByCurrencyType[(int)aType].EarnedCurrency = aValue;
	}

	public void		SetSpentCurrencyByType( ECurrencyType aType, uint aValue )
	{
		mEarnedCurrencyByCurrencyType[(int)aType].SpentCurrency = aValue;
	}

	public uint		GetEarnedCurrencyByType( ECurrencyType aType )
	{
		return mEarnedCurrencyByCurrencyType[(int)aType].EarnedCurrency;
	}

	public uint		GetSpentCurrencyByType( ECurrencyType aType )
	{

		return mEarnedCurrencyByCurrencyType[(int)aType].SpentCurrency;
	}

	public int		AddCurrencyByType( ECurrencyType aType, int aValue, EEconomyEventLocation aLocation )
	{
		int currentCurrencyAmount = mEarnedCurrencyByCurrencyType[(int)aType].AddCurrency( aValue );

		if( OnWalletUpdate != null )
		{
			OnWalletUpdate( aType, currentCurrencyAmount );
		}

		return currentCurrencyAmount;
	}

	public int		DebitCurrencyByType( ECurrencyType aType, int aValue, EEconomyEventLocation aLocation )
	{
		int currentCurrencyAmount = mEarnedCurrencyByCurrencyType[(int)aType].DebitCurrency( aValue );

		if( OnWalletUpdate != null )
		{
			OnWalletUpdate( aType, currentCurrencyAmount );
		}

		return currentCurrencyAmount;
	}

	public bool		CanDebitCurrencyByType( ECurrencyType aType, int aValue )
	{
		return mEarnedCurrencyByCurrencyType[(int)aType].CanDebitCurrency( aValue );
	}
}
