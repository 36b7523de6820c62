/*
 * Shrinks a target step by step and grows it back after a delay once the effect ends, changing
 * move speed and defense for the whole time. Init saves the base scale and defense, starts Shrink,
 * and applies the stat changes. EffectDone starts Grow, which plays an optional sound and FX and
 * waits m_Delay. Grow then scales back up, snaps to the base scale, undoes the stats and destroys
 * the component. The knight scales its own transform, and other targets scale their visual parent.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class ShrinkEffect : StatusEffect
{
  	float m_SpeedMultiplier;
	float m_DefenseMultiplier;
	float m_ChanceToMiss;
  	float m_Delay;
	float m_OldDefense;
	
	bool m_IsKnight;

    string m_PoolName;
	
	CharacterController m_Target;
    ShrinkEffectData mTypedData;
	Vector3 m_CurrentScale;
	Vector3 m_BaseScale;
	Vector3 m_ShrinkSpeed;

    RData m_GrowFX;

    #region Consctructors
    public ShrinkEffect()
    {
    }
    #endregion

    #region Methods
    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        mTypedData = aData as ShrinkEffectData;
        m_Target = mTypedData.m_Target;
        m_SpeedMultiplier = mTypedData.m_SpeedMultiplier;
        m_Delay = mTypedData.m_Delay;
		m_ShrinkSpeed = mTypedData.m_ScaleSpeed;
        m_DefenseMultiplier = mTypedData.m_DefenseMultiplier;
        m_IsKnight = mTypedData.m_IsKnight;
        m_GrowFX = mTypedData.m_GrowFx;
        m_PoolName = mTypedData.m_PoolName;

		m_BaseScale = m_Target.transform.localScale;
		m_CurrentScale = m_BaseScale;
		m_OldDefense = m_Target.Stats.Defense;

        StartCoroutine(Shrink());
        if (m_SpeedMultiplier != 0)
        {
            m_Target.ChangeMoveSpeed(m_SpeedMultiplier);
        }
        if (m_DefenseMultiplier != 0)
        {
            // Truncated to int, so 15 * 0.5 gives 7. Grow writes back m_OldDefense instead of
            // dividing.
            m_Target.Stats.Defense = (int)(m_Target.Stats.Defense * m_DefenseMultiplier);
        }
    }

    IEnumerator Shrink()
    {
		// Compares vector lengths. With a base of (1,1,1), a target of (0.5,0.5,0.5) and a speed
		// of 0.05 per axis, it takes about 10 steps. The last step is not clamped, so the scale
		// can end below the target.
		while(m_CurrentScale.magnitude > mTypedData.m_ScaleMultiplier.magnitude)
		{
			if(m_IsKnight)
			{
				m_Target.transform.localScale -= m_ShrinkSpeed;
				m_CurrentScale -= m_ShrinkSpeed;
			}
			else
			{
				m_Target.VisualReference.m_VisualParent.localScale -= m_ShrinkSpeed;
				m_CurrentScale -= m_ShrinkSpeed;
			}
			// Waiting Time.deltaTime seconds spaces the steps about one frame apart.
			yield return new WaitForSeconds(Time.deltaTime);
		}	

		yield return null;
    }

	IEnumerator Grow()
	{
		if(mTypedData.m_SoundToPlay != null)
		{
            GameAudioManager.Instance.Play3DSoundWithParent(mTypedData.m_SoundToPlay, mTypedData.m_Target.transform, 1, 500, 1f);
		}

        if (m_GrowFX != null)
        {
            GameObject lFX = FXManager.Instance.PlayFX(m_GrowFX, m_Target.transform.position, Vector3.zero, 1 + mTypedData.m_FXFadeTime, m_PoolName, 1f).transform.gameObject;
            lFX.transform.parent = m_Target.transform;
        }

		yield return new WaitForSeconds(m_Delay);

		while(m_CurrentScale.magnitude < m_BaseScale.magnitude)
		{
			if(m_IsKnight)
			{
				m_Target.transform.localScale += m_ShrinkSpeed;
				m_CurrentScale += m_ShrinkSpeed;
			}
			else
			{
				m_Target.VisualReference.m_VisualParent.localScale += m_ShrinkSpeed;
				m_CurrentScale += m_ShrinkSpeed;
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}
		// Cancels any overshoot from the last growth step so the scale lands exactly on the base.
		Vector3 lScaleOffset = m_BaseScale - m_CurrentScale;
		if(m_IsKnight)
		{
			m_Target.transform.localScale += lScaleOffset;
		}
		else
		{
			m_Target.VisualReference.m_VisualParent.localScale += lScaleOffset;
		}
		m_CurrentScale = m_BaseScale;
        if (m_SpeedMultiplier != 0)
        {
            m_Target.ChangeMoveSpeed(-m_SpeedMultiplier);
        }
		if(m_DefenseMultiplier != 0)
		{
			m_Target.Stats.Defense = (int)m_OldDefense;
		}
		Object.Destroy(this);
	}

    protected override void EffectDone()
    {
        StartCoroutine(Grow());
    }
    #endregion
}
