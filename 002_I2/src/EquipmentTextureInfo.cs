/*
 * Serializable pair of main and emissive texture resource data.
 */
using UnityEngine;
using FrimaEngine;

[System.Serializable]
public class EquipmentTextureInfo
{
	public RData m_TextureMain;
	public RData m_TextureEmissive;
}
