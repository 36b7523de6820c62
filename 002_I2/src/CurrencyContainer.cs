/*
 * Keeps a currency balance as two running totals, earned and spent, whose difference is the amount
 * available.
 */
using UnityEngine;
using System;

[Serializable]
public class CurrencyContainer
{
	uint	m_EarnerCurrency;
	uint 	m_SpentCurrency;

	public CurrencyContainer() 
	{
	}

	public int		AddCurrency( int aValue )
	{
		m_EarnerCurrency += (uint)aValue;

		return GetStoredCurrency();
	}

	/// <summary>
	/// A refused debit changes nothing and still returns the current balance: with a balance of 6,
	/// a debit of 10 returns 6.
	/// </summary>
	public int		DebitCurrency( int aValue )
	{
		bool hasEnoughCurrency = CanDebitCurrency( aValue );

		if( hasEnoughCurrency )
		{
			m_SpentCurrency += (uint)aValue;
		}

		return GetStoredCurrency();
	}

	public bool 	CanDebitCurrency( int aValue )
	{
		return aValue <= GetStoredCurrency();
	}

	public int		GetStoredCurrency()
	{
		// The unsigned totals are subtracted and the result cast back to int, so earned 10 and
		// spent 4 give 6.
		return (int)(m_EarnerCurrency - m_SpentCurrency);
	}

	public uint		EarnedCurrency
	{
		get 			{ return m_EarnerCurrency; }
		set				{ m_EarnerCurrency = value; }
	}

	public uint		SpentCurrency
	{
		get 			{ return m_SpentCurrency; }
		set				{ m_SpentCurrency = value; }
	}
}
