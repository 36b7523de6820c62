using UnityEngine;

/// <summary>
/// Animation events call InvokeEvent with the name of a Jestro method (SpawnPowerUpFX,
/// OnClonePose, OnSummonSlowZone, OnSlowZoneCastDone...), which is sent to the Jestro on this
/// object or above it; so clips on the visual's Animator reach the boss.
/// </summary>
public class JestroAnimEventInvoker : MonoBehaviour
{
	public void InvokeEvent(string aMethodName)
	{
		Jestro lJestro = GetComponentInParent<Jestro>();
		if (lJestro != null)
		{
			lJestro.SendMessage(aMethodName);
		}
	}
}
