/*
 * Asset of per-power-color visuals: atlas and scan effect references, QR code colors, text colors
 * and a text outline material.
 */
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PowerColorData : ScriptableObject
{
	public RData m_Atlas;
	public RData m_FxScanDetected;
	public Color m_QRCodeBGColor;
	public Color m_QRCodeFGColor;
	public Color m_TextColor;
	public Color m_TextGradientColorTop;
	public Color m_TextGradientColorBottom;
	public Material m_TextOutlineMaterial;
}
