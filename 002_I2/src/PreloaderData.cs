/*
 * Base for objects that list RData to preload and that run load and unload coroutines. PreLoad and
 * UnLoad start the overridable _Internal coroutines, which end at once here, so subclasses supply
 * the real work.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class PreloaderData : MonoBehaviour
{
    public List<RData> m_DataToLoad = new List<RData>(); 

    public virtual List<RData> GetRDataToLoad()
    {
        return m_DataToLoad;
    }

    public virtual Coroutine PreLoad()
    {
        return this.StartCoroutineAdvanced(PreLoad_Internal());
    }

    protected virtual IEnumerator PreLoad_Internal()
    {
        yield break;
    }

    public virtual Coroutine UnLoad()
    {
        return this.StartCoroutineAdvanced(UnLoad_Internal());
    }

    protected virtual IEnumerator UnLoad_Internal()
    {
        yield break;
    }
}
