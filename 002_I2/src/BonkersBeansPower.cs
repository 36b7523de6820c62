/*
 * Scatters a ring of bean pickups around the caster that fall to the caster's height, and each
 * bean the caster reaches grants a new or refreshed heal and haste effect. Beans report back
 * through their OnGrounded and OnCollision events, and collecting all of them asks the activation
 * manager to end the power. On a normal end the beans fade, and after the data's fade wait every
 * bean is unsubscribed and returned to the FX pool; a cancel pools them at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using System;

public class BonkersBeansPower : Power
{
	private BonkersBeansData mTypedPowerData;
	
	private List<GameObject> m_CollectableList;

	private int m_CollectedCount;
	private bool m_IsForcedClosed;

	
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.BONKERS_BEANS) as BonkersBeansData;
		SetPowerData(mTypedPowerData);
		
		mCaster.CastPower(mTypedPowerData.PowerID, UnleashPower);
	}
	
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		m_CollectedCount = 0;
		m_IsForcedClosed = false;
		
		CreateCollectable();
	}
	
	private void CreateCollectable()
	{
		m_CollectableList = new List<GameObject>();
		List<Vector3> randomPosList = CreatePositionList();
		
		int length = mTypedPowerData.m_DropQuantity;
		for(int i=0;i<length;i++)
		{
			m_CollectableList.Add(FXManager.Instance.PlayFX(mTypedPowerData.m_FX_Collectable, randomPosList[i], Vector3.forward, 0f , "Power",-1,false).gameObject);
			m_CollectableList[i].transform.eulerAngles = mTypedPowerData.m_CollectableRotation;
			Bean mBean = m_CollectableList[i].GetComponent<Bean>();
			mBean.OnGrounded += OnCollectableGrounded;
			mBean.OnCollision += OnCollectableCollision;
			
			// Each bean gets its own delay in the data's min–max range, so they start falling at
			// different times.
			float timeToStateIn = UnityEngine.Random.Range(mTypedPowerData.m_MinStateInDelay, mTypedPowerData.m_MaxStateInDelay);
			
			// The target height is the caster's current y, so beans land at the caster's level;
			// the pickup radius is m_CollectDistance.
			mBean.Init(mTypedPowerData, mCaster, mCaster.gameObject.transform.position.y, mTypedPowerData.m_CollectDistance, timeToStateIn);
		}
	}
	
	private List<Vector3> CreatePositionList()
	{
		Vector3 centerPos = mCaster.gameObject.transform.position;
		
		List<Vector3> lvResultPositions = new List<Vector3>();
		
		float totAngle = Mathf.PI*2.0f;
		// Beans are spaced evenly from a random start: with 5 beans the step is 2π/5 (72°), so a
		// start of 30° gives 30°, 102°, 174°, 246° and 318°, each at a random radius within the
		// min–max distance and m_YDistance above the caster.
		float angle = totAngle/mTypedPowerData.m_DropQuantity;
		
		float rndAngle = UnityEngine.Random.Range(0.0f, totAngle);
		
		while(lvResultPositions.Count < mTypedPowerData.m_DropQuantity)
		{
			float distance = UnityEngine.Random.Range(mTypedPowerData.m_MinDistance, mTypedPowerData.m_MaxDistance);
			
			Vector3 pos = new Vector3(centerPos.x+Mathf.Cos(rndAngle)*distance,
			                          centerPos.y+mTypedPowerData.m_YDistance,
			                          centerPos.z+Mathf.Sin(rndAngle)*distance);
			// Each point is moved to the closest spot inside the arena, so final positions may not
			// lie on the ring.
			pos = CombatManager.Instance.GetClosestPositionInArenaForObject(null,pos,0);
			rndAngle+=angle;
			lvResultPositions.Add(pos);
		}
		
		return lvResultPositions;
	}
	
	private void OnCollectableGrounded(GameObject collectable)
	{
		GameAudioManager.Instance.Play3DSound(mTypedPowerData.m_SFXGroundedLinkage, collectable.transform.position, 1.0f, 500.0f, 1.0f);
	}
	
	private void CollectableDisappear(GameObject collectable)
	{		
		// Stopping the bean's states first keeps a fading bean from raising further events.
		collectable.GetComponent<Bean>().StopAll();
		FXManager.Instance.SetTimeParticleEmitters(collectable, 0);
		FXManager.Instance.StopParticleEmitters(collectable);
	}
	
	private void OnCollectableCollision(GameObject collectable)
	{
		GameAudioManager.Instance.Play3DSound(mTypedPowerData.m_SFXCollectedLinkage, collectable.transform.position, 1.0f, 500.0f, 1.0f);
		
		CollectableDisappear(collectable);
		AddHealEffect(mCaster);
		AddSpeedEffect(mCaster);

		m_CollectedCount++;
		// The flag tells ManagePowerDone these beans have already been faded.
		if(m_CollectedCount >= mTypedPowerData.m_DropQuantity)
		{
			m_IsForcedClosed = true;
			PowerActivationManager.Instance.ForcePowerDone(mTypedPowerData.PowerID);
		}
	}
	
	private void AddHealEffect(CharacterController aCharacter)
	{
		HealEffect effect = aCharacter.GetComponent<HealEffect>();
		// An effect this caster already applied is only reset, so repeat pickups refresh rather
		// than stack; GetComponent checks only the first HealEffect found.
		if(effect != null && effect.Caster == mCaster.gameObject)
		{
			effect.Reset();
			return;
		}
		effect = aCharacter.AddStatusEffect<HealEffect>(false);
		
		// On a null result no heal is applied.
		if(effect != null)
		{			
			HealEffectData effectData = new HealEffectData(GetEffect(mTypedPowerData.m_RegenRatio));
			effectData.m_Duration = mTypedPowerData.m_EffectDuration;
			effectData.m_Tick = mTypedPowerData.m_RegenFrequency;
			effectData.m_Caster = mCaster.gameObject;
			
			effectData.m_StatusClass = typeof(HealEffect);
			effect.Init(effectData);
		}
	}
    private void AddSpeedEffect(CharacterController aCharacter)
    {
        HasteEffect effect = aCharacter.GetComponent<HasteEffect>();
        if (effect != null && effect.Caster == mCaster.gameObject)
        {
            effect.Reset();
            return;
        }
        effect = aCharacter.AddStatusEffect<HasteEffect>(false);

        if (effect != null)
        {
            HasteEffectData effectData = new HasteEffectData();
            effectData.m_Duration = mTypedPowerData.m_EffectDuration;
            effectData.m_SpeedMultiplier = GetEffect(mTypedPowerData.m_SpeedRatio);
            effectData.m_Target = mCaster;
            effectData.m_Caster = mCaster.gameObject;
			effectData.m_StatusClass = typeof(HasteEffect);
            effect.Init(effectData);
        }
    }
	
	
	private void AddToPoolFx()
	{
		// Handlers are removed before pooling so a reused bean cannot call back into this power.
		while(m_CollectableList.Count>0)
		{
			GameObject collectable = m_CollectableList[0];
			Bean mBean = collectable.GetComponent<Bean>();
			mBean.OnGrounded -= OnCollectableGrounded;
			mBean.OnCollision -= OnCollectableCollision;
			
			FXManager.Instance.AddToPool(collectable, "Power");
			m_CollectableList.RemoveAt(0);
			
			collectable = null;
			mBean = null;
		}
		
		m_CollectableList = null;
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		
		if (a_IsPowerCanceled)
		{
			StopCoroutine("WaitUntilDone");
			
			AddToPoolFx();
			
			OnPowerDone();
			return;
		}
		
		// When not all beans were collected, CollectableDisappear runs on every bean in the list,
		// collected ones included.
		if(!m_IsForcedClosed)
		{
			int length = m_CollectableList.Count;
			for(int i=0;i<length;i++)
			{
				CollectableDisappear(m_CollectableList[i]);
			}
		}

		StopCoroutine("WaitUntilDone");
		StartCoroutine("WaitUntilDone");
	}

	private IEnumerator WaitUntilDone()
	{
		// m_WaitingTimeFadeParticules comes from PowerData and gives the particles time to fade
		// before pooling.
		yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeFadeParticules);
		AddToPoolFx();
		
		OnPowerDone();
	}
}
