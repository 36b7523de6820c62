/*
 * Applies a shield texture handed in through Init to this object's particle renderer material;
 * when no texture is given, the material's main texture is set to null.
 */
using UnityEngine;

public class ScannedShieldTextureParticleDisplay : MonoBehaviour
{
    ShieldScanner mShieldScanner;
    ParticleSystem mParticleSystem;

    Texture2D m_ShieldTexture;

    public void Init(ShieldScanner aShieldScanner, Texture2D aShieldTexture = null)
    {
        mShieldScanner = aShieldScanner;
        m_ShieldTexture = aShieldTexture;
        mParticleSystem = gameObject.GetComponent<ParticleSystem>();
        SetShieldTexture(m_ShieldTexture);
    }

    void SetShieldTexture(Texture aTexture)
    {
        mParticleSystem.GetComponent<Renderer>().material.mainTexture = aTexture;
    }
}
