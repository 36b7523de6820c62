/*
 * Button that keeps its AtlasIgloo in a public serialized field and reports its images to the base
 * class.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections.Generic;

public class ButtonIgloo : AbstractButtonIgloo<AtlasIgloo>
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
	/// Builds a new list on every read from the ImageIgloo components on this same GameObject, not
	/// on child objects.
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
