/*
 * On start, opens the power selector collection screen, passing no arguments.
 */
using UnityEngine;
using FrimaEngine;


public class PowerSelectorScreenManager : MonoBehaviour
{

    void Start()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.PowerSelectorCollection, null, true);
    }
}
