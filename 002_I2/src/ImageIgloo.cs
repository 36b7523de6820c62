/*
 * Image component holding its AtlasIgloo in a public field exposed through Atlas.
 */
using UnityEngine;
using FrimaEngine;

public class ImageIgloo : AbstractImageIgloo<AtlasIgloo>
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
}
