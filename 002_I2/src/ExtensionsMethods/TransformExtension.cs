/*
 * Transform extensions marked obsolete: reparenting that keeps local position, rotation and scale,
 * and a depth-first search by name.
 */
using UnityEngine;
using System;

namespace ExtensionsMethods
{
	public static class TransformExtension
	{
		#region Static Methods

		[Obsolete("Use on of these: Unity 4.3 -> \"ChangeParent\" from \"FrimaEngine\", Unity 4.6+ -> \"SetParent\" from \"Unity\"")]
		public static void SetParentKeepLocalInfo(this Transform transform, Transform parent)
		{
			// Local values are saved because assigning parent keeps the world pose by rewriting
			// them; restoring them puts the object at the same offset from its new parent, so its
			// world pose can change.
			Vector3 savedLocalPosition = transform.localPosition;
			Quaternion savedLocalRotation = transform.localRotation;
			Vector3 savedLocalScale = transform.localScale;

			transform.parent = parent.transform;

			transform.localPosition = savedLocalPosition;
			transform.localRotation = savedLocalRotation;
			transform.localScale = savedLocalScale;
		}

		[Obsolete("Use \"FindChildByName\" from \"FrimaEngine\" instead")]
		public static Transform FindChildRecursively(this Transform a_Tranform, string a_Name)
		{
			// The transform itself is tested first, so a match on the caller returns it; otherwise
			// the first depth-first match wins, and null means no match.
			if (a_Tranform.name == a_Name)
			{
				return a_Tranform;
			}

			foreach (Transform child in a_Tranform)
			{
				Transform result = FindChildRecursively(child, a_Name);
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}

		#endregion
	}
}
