/*
 * On Awake, asks the screen manager to show the encyclopedia screen.
 */
using FrimaEngine;
using UnityEngine;

public class EncylopediaManager : MonoBehaviour
{
    private void Awake()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.EncyclopediaScreen);
    }
}
