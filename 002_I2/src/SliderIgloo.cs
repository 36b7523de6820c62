/*
 * Slider holding its AtlasIgloo in a public field and reporting its images to the base class.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class SliderIgloo : AbstractSliderIgloo<AtlasIgloo>
{
	public AtlasIgloo m_Atlas;
	public override AtlasIgloo Atlas
	{
		set
		{
			m_Atlas = value;
		}
		get
		{
			return m_Atlas;
		}
	}

	/// <summary>
	/// Returns a fresh list of the ImageIgloo components found on this same GameObject; child
	/// objects are not searched.
	/// </summary>
	public override List<IImageOverride> ChildrenImages
	{
		get
		{
			List<IImageOverride> l_ImagesOverride = new List<IImageOverride>();
			ImageIgloo[] comps = GetComponents<ImageIgloo>();
			foreach (var comp in comps)
			{
				l_ImagesOverride.Add(comp as IImageOverride);
			}
			return l_ImagesOverride;
		}
	}
}
