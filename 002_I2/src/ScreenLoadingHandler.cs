/*
 * Keeps a canvas and a list of objects hidden until every listed image has loaded its atlas entry
 * for the current resolution. It then shows them one frame later and removes itself. In Awake, if
 * there are no images or no active asset bundle, the component destroys itself and leaves
 * everything as it was. Otherwise Update checks the images every frame and skips null entries.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class ScreenLoadingHandler : MonoBehaviour
{
    public Canvas m_Canvas;
    public List<ImageIgloo> m_ImageIgloo = new List<ImageIgloo>();
    public List<GameObject> m_GameObjectToDeactivate = new List<GameObject>();

    private bool m_Update = true;

    private void Awake()
    {
        if (m_ImageIgloo.Count > 0 && AssetBundleManager.IsInstantiated && AssetBundleManager.Instance.AssetBundleActive)
        {
            m_Update = true;
            ActivateScreen(false);
        }
        else
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        if (!m_Update)
            return;

        bool lLoadedImages = true;

        for (int i = 0; i < m_ImageIgloo.Count; i++)
        {
            if (m_ImageIgloo[i] == null)
                continue;

            RData lData = m_ImageIgloo[i].Atlas.GetEntry(ResolutionIglooConfig.CurrentResolution);

            if (!lData.IsLoaded)
            {
                lLoadedImages = false;
                // A single image that is not loaded is enough to keep waiting, so the check stops
                // there.
                break;
            }
        }

        if (lLoadedImages)
        {
            // Turning polling off stops a second coroutine from starting during the frame of
            // waiting.
            m_Update = false;
            StartCoroutine(ActivateScreenAfterOnFrame());
        }
    }

    private IEnumerator ActivateScreenAfterOnFrame()
    {
        yield return null;

        ActivateScreen(true);

        Destroy(this);
    }

    private void ActivateScreen(bool aActivate)
    {
        m_Canvas.enabled = aActivate;

        for (int i = 0; i < m_GameObjectToDeactivate.Count; i++)
        {
            m_GameObjectToDeactivate[i].SetActive(aActivate);
        }
    }
}
