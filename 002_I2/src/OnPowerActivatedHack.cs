using UnityEngine;
using DG.Tweening;

/// <summary>
/// The same empty OnPowerActivate receiver as KnightPowerActivateListener.
/// </summary>
public class OnPowerActivatedHack : MonoBehaviour
{
    // The only "method name" allowed for DOTween
    public void OnPowerActivate()
    {
    }
}
