/*
 * Changes the controller's global speed and optionally shows a slow FX placed from the data. Only
 * the first such effect on the object applies the change. Init stores the component array it saw,
 * and EffectDone reuses that same array. As a result, the undo happens only on an effect that
 * applied the change.
 */
using UnityEngine;
using FrimaEngine;

public class ChangeGlobalSpeedEffect : StatusEffect 
{
	private float mSpeedMultiplier;
	string	m_PoolName;
	PlayingFX m_SlowFX;
	ChangeGlobalSpeedEffect[]	m_Effects;
	ChangeGlobalSpeedEffectData mtypedData;

	public override void Init (StatusEffectData aData)
	{
		base.Init (aData);
		mtypedData = aData as ChangeGlobalSpeedEffectData;
		mSpeedMultiplier = mtypedData.m_SpeedMultiplier;
		// The array is captured once here. EffectDone tests this snapshot, not the components
		// present when it runs.
		m_Effects = GetComponents<ChangeGlobalSpeedEffect>();
		if (m_Effects.Length <= 1)
		{
			m_Controller.ChangeGlobalSpeed(mSpeedMultiplier);
		
			if (mtypedData.m_SlowFX != null)
			{
				m_PoolName = mtypedData.m_PoolName;
				m_SlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mtypedData.m_SlowFX, 0, m_PoolName);
				// The FX is hidden while it is reparented and posed, and shown again once its
				// local position and rotation are set.
				m_SlowFX.gameObject.SetActive(false);
				m_SlowFX.transform.parent = transform;
				m_SlowFX.transform.localPosition = mtypedData.m_SlowFXLocalPosition;
				Quaternion	temp = new Quaternion();
				temp.eulerAngles = mtypedData.m_SlowFXLocalEulerAngle;
				m_SlowFX.transform.localRotation = temp;
				m_SlowFX.gameObject.SetActive(true);
			}
		}
	}

	protected override void EffectDone ()
	{
		if (m_Effects.Length <= 1)
		{
			if (m_SlowFX != null)
			{
				m_SlowFX.AddToPool();
				m_SlowFX = null;
			}
			// Passes the negation of the value applied in Init.
			m_Controller.ChangeGlobalSpeed(-mSpeedMultiplier);
		}
		base.EffectDone ();
	}	
}
