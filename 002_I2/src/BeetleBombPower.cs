using UnityEngine;
using FrimaEngine;

public class BeetleBombPower : Power 
{
	BeetleBombData							mTypedPowerData;
	GameObject mBeetleBombFX;
	
	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.BEETLE_BOMB) as BeetleBombData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.BEETLE_BOMB, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		mBeetleBombFX = MonoSingleton<FXManager>.Instance.PlayFX (mTypedPowerData.BeetleBombFX, mCaster.transform.position, Vector3.forward, 0f, "Power").gameObject;
		// The FX prefab carries the BeetleBomb component, which runs the whole beetle sequence.
		mBeetleBombFX.gameObject.GetComponent<BeetleBomb>().Init(mCaster, mTypedPowerData);
	}
	
	override protected void ManagePowerDone (bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		// The child FX must go back to the pool before their parent object is pooled.
		mBeetleBombFX.gameObject.GetComponent<BeetleBomb>().OnPowerDeactivated();
		MonoSingleton<FXManager>.Instance.AddToPool(mBeetleBombFX, "Power");
		
		// call this at the end of the power to make sure PowerController will know that we are done with this power
		OnPowerDone();
	}	
}
