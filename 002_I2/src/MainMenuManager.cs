/*
 * On Awake, initializes the LegoIdManager singleton when it is not yet instantiated.
 */
using UnityEngine;
using FrimaEngine;

public class MainMenuManager : MonoBehaviour
{
    public MainMenuManager() { }

    private void Awake()
    {
        if (!MonoSingleton<LegoIdManager>.IsInstantiated)
        {
            MonoSingleton<LegoIdManager>.Instance.Initialize();
        }
    }
}
