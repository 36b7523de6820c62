/*
 * Formats a colour as hex text with two uppercase digits per channel; alpha is dropped.
 */
using UnityEngine;

public static class ColorUtil
{
	/// <summary>"#RRGGBB" for rich-text colour tags.</summary>
	public static string ColorToHex(Color aColor)
	{
		Color32 lColor = aColor;
		return "#" + lColor.r.ToString("X2") + lColor.g.ToString("X2") + lColor.b.ToString("X2");
	}
}
