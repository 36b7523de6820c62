/*
 * Turns an enemy to stone. The first PetrifiedEffect on the object stops its animation through
 * "AnimationStopped" crowd control and makes it immune to normal attacks. It also plays an entry
 * sound and swaps the first renderer's material for one from a pooled FX. While that crowd control
 * is current, Update shatters the stone through Kill_Target once the enemy is dead or
 * m_HitPowerColor is YELLOW. EffectDone calls ReleaseControl, which plays the exit sound and
 * undoes the crowd control, immunity and material. It destroys the component when it is the only
 * PetrifiedEffect left.
 */
using FrimaEngine;
using UnityEngine;

public class PetrifiedEffect : StatusEffect
{
    const string STONESTUN_HIT_SFX = "StoneStun_Hit_SFX";
    Material             m_InitialMaterial;
    GameObject           m_FXStoneMaterial;
    Renderer             m_MainRenderer;
    string               m_OutSfxLinkage;
    RData                m_PowerMaterial;
    RData                m_StoneStunSmallExplodeFX;
    bool                 m_AlreadyDead; // When the stone cracks and see the enemy left in the stone, it's already dead so don't play the kill stone sound if it's the case

    public PetrifiedEffect()
    {
    }

    /// <summary>
    /// Restores the saved material and pools the stone FX if the component is destroyed while they
    /// are still in place. The null check stops this from repeating work ReleaseControl already
    /// did.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_FXStoneMaterial != null)
        {
            m_MainRenderer.material = m_InitialMaterial;
            FXManager.Instance.AddToPool(m_FXStoneMaterial, "Power");
            m_FXStoneMaterial = null;
        }

        base.OnDestroy();
    }

    void InitializeMaterial()
    {
        m_MainRenderer = m_Controller.GetComponent<EnemyVisualReference>().RendererList[0];
        // Saved so that OnDestroy and ReleaseControl can put it back after the stone swap.
        m_InitialMaterial = m_MainRenderer.material;
    }

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        InitializeMaterial();

        PetrifiedEffectData lTypedData = aData as PetrifiedEffectData;
        m_PowerMaterial = lTypedData.m_PowerMaterial;
        m_StoneStunSmallExplodeFX = lTypedData.m_StoneStunSmallExplodeFX;

        if (GetComponents<PetrifiedEffect>().Length <= 1)
        {
            m_Controller.GetCrowdControlled(new CrowdControlledInfo("AnimationStopped", typeof(StopAnimationBehaviour), ECrowdControlPriority.ANIMATION_STOPPED, aData.m_Duration, null));

            if (lTypedData.m_InSfxLinkage != string.Empty)
            {
                GameAudioManager.Instance.Play3DSound(lTypedData.m_InSfxLinkage, m_Controller.transform.position, 1, 500, 1f);
            }
            m_OutSfxLinkage = lTypedData.m_OutSfxLinkage;

            m_Controller.IsImmuneToNormalAttack = true;
            m_FXStoneMaterial = FXManager.Instance.PlayFX(m_PowerMaterial, 0, "Power", -1).gameObject;
            m_MainRenderer.material = m_FXStoneMaterial.GetComponent<Renderer>().material;
        }
    }

    protected override void Update()
    {
        // Runs only while the controller's current crowd control has ANIMATION_STOPPED priority.
        // m_AlreadyDead limits the kill to once.
        if ( m_Controller.CrowdControlledInfo != null &&
            m_Controller.CrowdControlledInfo.Priority == ECrowdControlPriority.ANIMATION_STOPPED &&
            !m_AlreadyDead)
        {
            if (m_Controller.IsDead() || m_Controller.m_HitPowerColor == EPowerColor.YELLOW)
            {
                Kill_Target();
                m_AlreadyDead = true;
            }
        }
        base.Update();
    }

    protected override void EffectDone()
    {
        ReleaseControl();
        base.EffectDone();
    }

	public void Kill_Target()
	{
		EndEffect();

		m_Controller.GoKO();

		FXManager.Instance.AddToPool(FXManager.Instance.PlayFX(m_StoneStunSmallExplodeFX, transform.position, Vector3.zero, 1f, "Power", -1).gameObject, "Power");
	}

	private void ReleaseControl()
	{
		mDuration = -1f;
		PetrifiedEffect[] listOfStopAnimationEffect = GetComponents<PetrifiedEffect>();

        if ( m_OutSfxLinkage != string.Empty )
        {
            GameAudioManager.Instance.Play3DSound(m_OutSfxLinkage, m_Controller.transform.position, 1, 500, 1f);
            // Cleared after playing, so a later ReleaseControl on this component plays nothing.
            m_OutSfxLinkage = string.Empty;
        }
        
		m_Controller.ReleaseCrowdControl("AnimationStopped");
		m_Controller.IsImmuneToNormalAttack = false;
		
        if (m_FXStoneMaterial != null)
        {
            m_MainRenderer.material = m_InitialMaterial;
            FXManager.Instance.AddToPool(m_FXStoneMaterial, "Power");
            m_FXStoneMaterial = null;
        }

        // Destroys only when this is the sole PetrifiedEffect, in which case the array holds just
        // this component.
        if (listOfStopAnimationEffect.Length <= 1)
		{
            for (int i = 0; i < listOfStopAnimationEffect.Length; i++)
            {
                Destroy(listOfStopAnimationEffect[i]);
            }
		}
	}
}
