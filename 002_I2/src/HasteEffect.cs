/*
 * Status effect that changes the target's move speed by m_SpeedMultiplier while active and keeps a
 * single haste trail FX per object. Only a HasteEffect that is alone on the object when it starts
 * spawns the trail. One that ends while others remain hands its trail reference to another
 * instance. The trail returns to the Power pool when the last one ends.
 */
using UnityEngine;
using FrimaEngine;

public class HasteEffect : StatusEffect
{
	private float mSpeedMultiplier;
	private CharacterController mTarget;
	private GameObject mHasteTrail;


	public override void Init(StatusEffectData aData)
	{
		aData.m_StatusClass = typeof(HasteEffect);
		base.Init (aData);
		HasteEffectData data = (HasteEffectData)aData;
		mTarget = data.m_Target;
		mSpeedMultiplier = data.m_SpeedMultiplier;
		mTarget.ChangeMoveSpeed(mSpeedMultiplier);

		HasteEffect[] components = GetComponents<HasteEffect>();
		if(components.Length <= 1)
		{
			mHasteTrail = MonoSingleton<FXManager>.Instance.PlayFX(EFX.HASTE_TRAIL, mTarget.transform.position, Vector3.up, 0f, "Power").gameObject;
			mHasteTrail.SetActive(false);
			mHasteTrail.transform.parent = mTarget.transform;
			mHasteTrail.transform.localEulerAngles = Vector3.zero;
			mHasteTrail.SetActive(true);
		}
	}
	
	protected override void EffectDone()
	{
		HasteEffect[] components = GetComponents<HasteEffect>();
		// GetComponents still includes this instance here, so a count of 1 means it is the last
		// haste on the object.
		if(components.Length <= 1)
		{			
			MonoSingleton<FXManager>.Instance.AddToPool(mHasteTrail, "Power");
		}
		else if(mHasteTrail != null)
		{
			foreach(HasteEffect other in components)
			{
				if(other != this)
				{
					other.mHasteTrail = mHasteTrail;
					break;
				}
			}
		}
		mTarget.ChangeMoveSpeed(-mSpeedMultiplier);
		base.EffectDone();
	}
}
