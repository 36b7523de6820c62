/*
 * Power data whose bonus scan hook, by default, just invokes the completion callback at once.
 */
using UnityEngine;


[System.Serializable]
public class BonusPowerData : PowerData
{
	public virtual void OnScannedBonusPower(System.Action OnCompleteCallback)
	{
		OnCompleteCallback();
	}
}
