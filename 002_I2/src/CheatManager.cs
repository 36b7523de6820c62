/*
 * Cheat manager that gives its base class every loaded assembly and tags one method with the C key
 * for opening cheats.
 */
using FrimaEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[FrimaManager()]
public class CheatManager : AbstractCheatManager
{
	#region Overrides

	/// <summary>
	/// A new list of all assemblies loaded in the current domain is built at each read.
	/// </summary>
	protected override List<Assembly> Assemblies
	{
		get
		{
			return new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
		}
	}

	#endregion

	#region Cheats

	/// <summary>
	/// Opens the cheat screen through the shared manager instance.
	/// </summary>
	[CheatKeyCode("Igloo", "Cheats", KeyCode.C)]
	static private void OpenCheatScreen()
	{
		CheatManager.Instance.ShowCheats();
	}

	#endregion
}
