/*
 * Empty MonoSingleton with a no-op Init, adding nothing to its base.
 */
using UnityEngine;

public class CoroutineManager : FrimaEngine.MonoSingleton<CoroutineManager> 
{
	protected override void Init()
	{

	}
}
