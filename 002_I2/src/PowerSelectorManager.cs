/*
 * Singleton with an empty Init, holding one static PowerData and one static bool.
 */
using UnityEngine;
using FrimaEngine;

public class PowerSelectorManager : MonoSingleton<PowerSelectorManager>
{
    static public PowerData PowerUnlocked = null;
	public static bool PowerUnlockedFromScanning;
	
    protected override void Init()
    {
    }
}
