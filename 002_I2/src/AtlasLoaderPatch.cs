/*
 * Loads each listed atlas resource in turn in a coroutine started on Awake, then points the paired
 * image at the loaded atlas and selects the named sprite in it. Entries without a resource are
 * skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AtlasLoaderPatch : MonoBehaviour
{
    public List<AtlasInfo> m_AtlasInfo;

    private void Awake()
    {
        StartCoroutine(LoadAtlas());
    }

    private IEnumerator LoadAtlas()
    {
        for (int i = 0; i < m_AtlasInfo.Count; ++i)
        {
            if (m_AtlasInfo[i].m_AtlasResource != null)
            {
                // The coroutine waits on what Load returns before reading target. Without the
                // wait, the atlas assignment below could read a resource that has not finished
                // loading.
                yield return m_AtlasInfo[i].m_AtlasResource.Load();

                m_AtlasInfo[i].m_Sprite.Atlas = m_AtlasInfo[i].m_AtlasResource.target as AtlasIgloo;
                m_AtlasInfo[i].m_Sprite.ChangeAtlasAndSprite(m_AtlasInfo[i].m_Sprite.Atlas, m_AtlasInfo[i].m_SpriteName);
            }
        }
    }
}

[System.Serializable]
public class AtlasInfo
{
    public ImageIgloo m_Sprite;
    public FrimaEngine.RData m_AtlasResource;
    public string m_SpriteName;
}
