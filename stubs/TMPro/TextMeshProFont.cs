// Stand-in for TextMesh Pro (TMPro): the font asset, its sprite info and gradient types and the editor event hub.
using System;
using UnityEngine;

namespace TMPro
{
	/// <summary>
	/// Holds only a material and an atlas; TextMesh Pro's font asset also carries face info and
	/// glyph data.
	/// </summary>
	public class TextMeshProFont : ScriptableObject
	{
		public Material material;
		public Texture2D atlas;
	}

	[Serializable]
	public class SpriteInfo
	{
		public int id;
		public string name;
		public Vector2 pivot;
		public float x, y, width, height, xOffset, yOffset, xAdvance, scale;
		public Sprite sprite;
	}

	[Serializable]
	public struct VertexGradient
	{
		public Color topLeft;
		public Color topRight;
		public Color bottomLeft;
		public Color bottomRight;

		public VertexGradient(Color color)
		{
			topLeft = topRight = bottomLeft = bottomRight = color;
		}

		public VertexGradient(Color color0, Color color1, Color color2, Color color3)
		{
			topLeft = color0;
			topRight = color1;
			bottomLeft = color2;
			bottomRight = color3;
		}
	}

	public static class TMPro_EventManager
	{
		public static event Action<bool, SpriteAsset> SPRITE_ASSET_PROPERTY_EVENT;

		public static void ON_SPRITE_ASSET_PROPERTY_CHANGED(bool isChanged, SpriteAsset obj)
		{
			if (SPRITE_ASSET_PROPERTY_EVENT != null)
				SPRITE_ASSET_PROPERTY_EVENT(isChanged, obj);
		}
	}
}
