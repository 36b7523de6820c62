/*
 * Puts a power's shield texture on this particle system's renderer material, loading the texture
 * resource first through a coroutine when it is not loaded yet.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class ScanCelebrationTextureParticleDisplay : MonoBehaviour
{
    ParticleSystem mParticleSystem;
    RData mShieldTextureResource;
    public void Init(PowerData aPowerData)
    {
        mParticleSystem = gameObject.GetComponent<ParticleSystem>();
        mShieldTextureResource = aPowerData.PowerShieldTexture;

        if(!mShieldTextureResource.IsLoaded)
        {
            StartCoroutine(LoadAndWaitTextureLoading());
        }
        else
        {
            SetShieldTexture(mShieldTextureResource.target as Texture);
        }
    }

    /// <summary>
    /// The resource taken from the power data is disposed when this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(mShieldTextureResource != null)
        {
            mShieldTextureResource.Dispose();
        }
    }
    
    IEnumerator LoadAndWaitTextureLoading()
    {
        // Waits for the load to finish before reading target, which is cast to Texture.
        yield return mShieldTextureResource.Load();
        SetShieldTexture(mShieldTextureResource.target as Texture);
    }

    void SetShieldTexture(Texture aTexture)
    {
        mParticleSystem.GetComponent<Renderer>().material.mainTexture = aTexture;
    }
}
