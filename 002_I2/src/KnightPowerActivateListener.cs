using UnityEngine;
using DG.Tweening;


/// <summary>
/// Only exposes an empty OnPowerActivate, to be found by method name.
/// </summary>
public class KnightPowerActivateListener : MonoBehaviour
{
    // The only "method name" allowed for DOTween
    public void OnPowerActivate()
    {
    }
}
