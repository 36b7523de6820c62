/*
 * Spreadsheet update modes: none, replace, merge, or add new terms only.
 */
using UnityEngine;

namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}
}
