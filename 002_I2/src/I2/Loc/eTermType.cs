using System;
using UnityEngine;

namespace I2.Loc
{
	public enum eTermType // The order is such to keep compatibility with the older versions, where this was a bool IsText, IsFont
	{
		Text=0,		// If more types needs to be supported, then we can add 2 to this (3 means text and font, 5 means Text and atlas)
		Font=1, 	// This makes backward compatibility with the serialized languages
		Texture=2,
		AudioClip=3,
		GameObject=4,
		Sprite=5,
		TextMeshPFont=6,
		/// <summary>
		/// Object = 7 is the highest value; new types must not reuse 0–7.
		/// </summary>
		Object=7
	}
}
