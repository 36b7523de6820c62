/*
 * Base for timed effects that live as components on a character. Init copies the data and fetches
 * the character controller. Update counts the time down unless the duration is -1. EndEffect runs
 * EffectDone once, and EffectDone removes the component; destroying the component any other way
 * also goes through EndEffect.
 */
using UnityEngine;
using FrimaEngine;

public class StatusEffect : UnityBehaviour 
{
	// CLASS VARIABLES
	protected float mDuration = -1;
    protected float mTimeLeft = -1;
	
	private System.Type m_StatusClass;
	private GameObject 	m_Caster;
	private bool		m_IsDestroyed = false;
	private ColorModifier m_ColorModifier = null;
	protected CharacterController m_Controller;
	
	protected override void OnDestroy()
	{
		EndEffect();
		
		base.OnDestroy();
	}
	
	public virtual void Init( StatusEffectData aStatusData )
	{
		m_IsDestroyed = false;
		mDuration = aStatusData.m_Duration;
		mTimeLeft = aStatusData.m_Duration;
		m_StatusClass = aStatusData.m_StatusClass;
		m_Caster = aStatusData.m_Caster;
		
		m_Controller = GetComponent<CharacterController>();
		
		// A tint is added only when a color is given and none is present yet, so later colored
		// effects add no tint of their own and release none.
		if (aStatusData.m_Color != Color.clear && gameObject.GetComponent<ColorModifier>() == null )
		{
			m_ColorModifier = gameObject.AddComponent<ColorModifier>();
			m_ColorModifier.Init(aStatusData.m_Color);
		}
	}
	
	protected virtual void Update ()
	{
		// A duration of -1 means the effect lasts until it is ended explicitly.
		if( mDuration != -1 )
			UpdateTimeLeft();
	}
	
	public virtual void EndEffect()
	{
		// Destroy is deferred, so the OnDestroy it later triggers finds this flag set and does
		// nothing more.
		if( m_IsDestroyed )
			return;
		
		mTimeLeft = 0;
		EffectDone();
		m_IsDestroyed = true;
	}
	
	protected virtual void EffectDone()
	{
		if( m_ColorModifier )
		{
			m_ColorModifier.EffectDone();
		}
		
		Destroy(this);
	}
	
	protected virtual void UpdateTimeLeft()
    {
        if( mTimeLeft >= 0 )
        {
            mTimeLeft -= Time.deltaTime;
            if( mTimeLeft <= 0 )
            {
                EndEffect();
			}
		}
	}

	public virtual void Reset()
	{
		mTimeLeft = mDuration;
	}
	
	public float TimeLeft { get{ return mTimeLeft; } }
	public System.Type StatusClass { get{ return m_StatusClass; } }
	public GameObject Caster { get{ return m_Caster; } }
}

public class StatusEffectData
{
	public System.Type m_StatusClass;
	public GameObject m_Caster;
	public float m_Duration = -1;
	public Color m_Color = Color.clear;
	public RData m_FX;
}
