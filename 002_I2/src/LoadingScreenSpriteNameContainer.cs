/*
 * Serializable pair of an atlas and the name of a sprite inside it.
 */
using System;

[Serializable]
public class LoadingScreenSpriteNameContainer
{
	public AtlasIgloo m_Atlas;
	public string m_SpriteName;
}
