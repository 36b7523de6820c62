// Stand-in for the maker's engine library (FrimaEngine): the "Igloo" UI widgets drawing sprites from resolution atlases.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FrimaEngine
{
	public interface IImageOverride
	{
		string SpriteName { get; set; }
		void Refresh();
	}

	[Serializable]
	public class AtlasData
	{
		public RData m_Texture;
	}

	// An atlas asset: one AtlasData per resolution (index = resolution enum value).
	public class AbstractAtlasIgloo<TResolution> : ScriptableObject
	{
		public List<AtlasData> m_AtlasDatas = new List<AtlasData>();

		public AtlasData GetAtlasData(int aIndex)
		{
			return aIndex >= 0 && aIndex < m_AtlasDatas.Count ? m_AtlasDatas[aIndex] : null;
		}

		public RData GetEntry(TResolution aResolution)
		{
			AtlasData lData = GetAtlasData(Convert.ToInt32(aResolution));
			return lData != null ? lData.m_Texture : null;
		}
	}

	// An image showing the sprite SpriteName of its atlas.
	public class AbstractImageIgloo<TAtlas> : Image, IImageOverride where TAtlas : class
	{
		[SerializeField]
		private string m_SpriteName;

		public virtual TAtlas Atlas { get; set; }
		public virtual List<IImageOverride> ChildrenImages { get { return new List<IImageOverride>(); } }

		public string SpriteName
		{
			get { return m_SpriteName; }
			set { m_SpriteName = value; Refresh(); }
		}

		public virtual void ChangeSprite(string aSpriteName) { SpriteName = aSpriteName; }

		public virtual void ChangeAtlasAndSprite(TAtlas aAtlas, string aSpriteName)
		{
			Atlas = aAtlas;
			SpriteName = aSpriteName;
		}

		// Nothing is drawn: the sprite keeps the chosen name.
		public virtual void Refresh()
		{
			if (sprite != null && !string.IsNullOrEmpty(m_SpriteName)) sprite.name = m_SpriteName;
		}
	}

	public class AbstractLinkImageIgloo<TAtlas> : AbstractImageIgloo<TAtlas> where TAtlas : class
	{
		public override void ChangeSprite(string aSpriteName)
		{
			base.ChangeSprite(aSpriteName);
			foreach (IImageOverride lImage in ChildrenImages)
				if (!ReferenceEquals(lImage, this) && lImage != null) lImage.SpriteName = aSpriteName;
		}
	}

	public class AbstractButtonIgloo<TAtlas> : Button where TAtlas : class
	{
		public string m_PressedSpriteName;
		public string m_HighlightSpriteName;
		public virtual TAtlas Atlas { get; set; }
		public virtual List<IImageOverride> ChildrenImages { get { return new List<IImageOverride>(); } }
	}

	public class AbstractSliderIgloo<TAtlas> : Slider where TAtlas : class
	{
		public virtual TAtlas Atlas { get; set; }
		public virtual List<IImageOverride> ChildrenImages { get { return new List<IImageOverride>(); } }
	}

	public class AbstractScrollbarIgloo<TAtlas> : Scrollbar where TAtlas : class
	{
		public virtual TAtlas Atlas { get; set; }
		public virtual List<IImageOverride> ChildrenImages { get { return new List<IImageOverride>(); } }
	}

	public class AbstractToggleIgloo<TAtlas> : Toggle where TAtlas : class
	{
		public virtual TAtlas Atlas { get; set; }
		public virtual List<IImageOverride> ChildrenImages { get { return new List<IImageOverride>(); } }
	}

	// Picks the screen resolution class used for atlases: 0 = HD, 1 = SD.
	public class ResolutionInfo
	{
		public string m_ResolutionNameInEnum;
		public int m_MinScreenHeight;
	}

	public static class ResolutionManager
	{
		private static readonly ResolutionInfo[] mResolutions =
		{
			new ResolutionInfo { m_ResolutionNameInEnum = "HD", m_MinScreenHeight = 720 },
			new ResolutionInfo { m_ResolutionNameInEnum = "SD", m_MinScreenHeight = 0 },
		};

		public static int BestResolutionIndex
		{
			get
			{
				for (int i = 0; i < mResolutions.Length; i++) if (Screen.height >= mResolutions[i].m_MinScreenHeight) return i;
				return mResolutions.Length - 1;
			}
		}

		public static ResolutionInfo BestResolution { get { return mResolutions[BestResolutionIndex]; } }
	}

	public static class ResolutionIglooConfig
	{
		public static EScreenResolution CurrentResolution { get { return (EScreenResolution)ResolutionManager.BestResolutionIndex; } }
	}
}
