/*
 * Maps each ELoadingScreenSprite to its atlas and sprite name. Value loads the mapper asset on
 * first access and caches it in a static field, and GetValue looks a key up through it.
 */
using UnityEngine;
using FrimaEngine;

public class LoadingScreenSpriteMap : EnumMapper<ELoadingScreenSprite, LoadingScreenSpriteNameContainer>
{
    private static LoadingScreenSpriteMap m_Mapper = null;
    public static LoadingScreenSpriteMap Value
    {
        get 
		{ 
			if(m_Mapper == null) {
			  m_Mapper = new RData("cf3d9646952759547a671ddda5837ee7").target as LoadingScreenSpriteMap;
			}
			return m_Mapper; 
		}
    }

    public static LoadingScreenSpriteNameContainer GetValue(ELoadingScreenSprite aKey)
    {
        return Value[aKey];
    }
}
