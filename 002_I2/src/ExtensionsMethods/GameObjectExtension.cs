/*
 * Extension methods, all marked obsolete, that walk a GameObject's transform hierarchy
 * depth-first, each parent before its children, to set layers, run an action, or save layers into
 * a list and write them back. Saving and restoring visit objects in the same order, so a saved
 * list only lines up with a hierarchy of the same shape.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ExtensionsMethods
{
	[Obsolete]
	public static class GameObjectExtension
	{
		[Obsolete("Use \"SetLayerOnChildren\" from \"FrimaEngine\" instead")]
		public static void SetLayerRecursively(this GameObject a_GameObject, int a_Layer)
		{
			// The root is set before recursion, so every descendant ends up on the same layer.
			a_GameObject.layer = a_Layer;
			foreach (Transform child in a_GameObject.transform)
			{
				SetLayerRecursively(child.gameObject, a_Layer);
			}
		}

		[Obsolete("This method is no longer supported by iGloo. If you need it, copy it to your project instead")]
		public static void SaveLayerHierarchy(this GameObject a_GameObject, out List<int> a_Layers)
		{
			// A new list is made on each call; for a root with children A (which has child A1) and
			// B, the entries are root, A, A1, B.
			a_Layers = new List<int>();
			ProcessSaveLayerChild(a_GameObject, a_Layers);
		}

		private static void ProcessSaveLayerChild(this GameObject a_GameObject, List<int> a_Layers)
		{
			a_Layers.Add(a_GameObject.layer);
			foreach (Transform child in a_GameObject.transform)
			{
				ProcessSaveLayerChild(child.gameObject, a_Layers);
			}
		}

		[Obsolete("This method is no longer supported by iGloo. If you need it, copy it to your project instead")]
		public static void RestoreLayerHierarchy(this GameObject a_GameObject, List<int> a_Layers)
		{
			// The counter starts at the first entry and is shared by reference through the whole
			// recursion.
			int currentLevelLayer = 0;
			ProcessRestoreLayerChild(a_GameObject, a_Layers, ref currentLevelLayer);
		}

		private static void ProcessRestoreLayerChild(this GameObject a_GameObject, List<int> a_Layers, ref int a_CurrentLevelLayer)
		{
			// Reads one entry per object in saving order; a hierarchy with more objects than
			// entries throws ArgumentOutOfRangeException, and extra entries are ignored.
			a_GameObject.layer = a_Layers[a_CurrentLevelLayer];
			a_CurrentLevelLayer++;
			foreach (Transform child in a_GameObject.transform)
			{
				ProcessRestoreLayerChild(child.gameObject, a_Layers, ref a_CurrentLevelLayer);
			}
		}

		[Obsolete("Use \"DoActionOnChildren\" from \"FrimaEngine\" instead")]
		public static void DoActionRecursively(this GameObject a_GameObject, Action<GameObject> a_Methode)
		{
			// The action runs on each parent before any of its children.
			a_Methode(a_GameObject);
			foreach (Transform child in a_GameObject.transform)
			{
				DoActionRecursively(child.gameObject, a_Methode);
			}
		}
	}
}
