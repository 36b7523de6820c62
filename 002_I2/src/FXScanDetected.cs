/*
 * Drives the particle effects shown when a shield scan is detected. Awake caches the follow
 * component on the impact system. Init parents the effect under a ShieldScanner, hands the scanner
 * and shield texture to the three texture displays, and points both followers at the knight's
 * shield. Start and Stop toggle the systems, and mIsPlaying records the state so Unity's Start
 * does not cancel an earlier play.
 */
using UnityEngine;
using DG.Tweening;

public class FXScanDetected : MonoBehaviour
{
	public ParticleSystem m_ScanningActivationParticleSystem;
	public ParticleSystem m_ScanningCompletedParticleSystem;
	public ParticleSystem m_PowerDownloadParticleSystem;
	public ParticleSystem m_ShieldImpactParticleSystem;
	public ParticleSystem m_UltimatePowerShapeParticleSystem;
	public ParticleSystem m_ImpactRingParticleSystem;
	
	public ScannedShieldTextureParticleDisplay m_ShieldTextureController;
	public ScannedShieldTextureParticleDisplay m_ShieldChargingTextureController;
	public ScannedShieldTextureParticleDisplay m_PowerShapeDustMeshDisplay;
	
	public AttachToTransform m_ShieldAttractor;

	private bool mIsPlaying;
	private AttachToTransform m_ImpactAttachToShield;

    /// <summary>
    /// Init relies on this cached component, so Awake must have run before Init is called.
    /// </summary>
    private void Awake()
    {
        m_ImpactAttachToShield = m_ShieldImpactParticleSystem.GetComponent<AttachToTransform>();
    }

	void Start()
	{
        // Clears everything at spawn unless StartAllParticleSystems was already called, e.g. right
        // after instantiation.
        if(!mIsPlaying)
        {			
			StopAllParticleSystems();
        }
    }

	public void Init(ShieldScanner aShieldScanner, Texture2D aShieldTexture)
	{
		gameObject.transform.SetParent(aShieldScanner.transform);

		m_PowerShapeDustMeshDisplay.Init(aShieldScanner, aShieldTexture);
		m_ShieldTextureController.Init(aShieldScanner, aShieldTexture);
		m_ShieldChargingTextureController.Init(aShieldScanner, aShieldTexture);
		m_ShieldAttractor.m_AttachTo = aShieldScanner.KnightShieldTransform;

		m_ImpactAttachToShield.m_AttachTo = aShieldScanner.KnightShieldTransform;
	}	

    public void StartAllParticleSystems()
    {
        m_ScanningActivationParticleSystem.Play();
        m_ScanningCompletedParticleSystem.Play();
        m_PowerDownloadParticleSystem.Play();
        m_ShieldImpactParticleSystem.Play();
        m_UltimatePowerShapeParticleSystem.Play();

        mIsPlaying = true;
    }

    /// <summary>
    /// Clear after Stop removes live particles at once instead of letting them fade out.
    /// </summary>
    public void StopAllParticleSystems()
    {
        m_ScanningActivationParticleSystem.Stop();
        m_ScanningActivationParticleSystem.Clear();

        m_ScanningCompletedParticleSystem.Stop();
        m_ScanningCompletedParticleSystem.Clear();
        
        m_PowerDownloadParticleSystem.Stop();
        m_PowerDownloadParticleSystem.Clear();

        m_ShieldImpactParticleSystem.Stop();
        m_ShieldImpactParticleSystem.Clear();

        m_UltimatePowerShapeParticleSystem.Stop();
        m_UltimatePowerShapeParticleSystem.Clear();

        mIsPlaying = false;
    }
}
