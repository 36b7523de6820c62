using UnityEngine;

/// <summary>
/// KnightEquipmentTierMarker.cs
/// Description: This class is responsible for updating the ON/OFF state of the tier marker shown on the knight equipment 
///              menu screen (top row).
/// </summary>
public class KnightEquipmentTierMarker : MonoBehaviour
{
    public GameObject OnVisual;

    /// <summary>
    /// Method called on the Unity3D Awake event.
    /// </summary>
    void Awake()
    {
        // Starts off, so a marker shows as reached only after Activate is called.
        Deactivate();
    }

    /// <summary>
    /// Method responsible for activation the tier marker.
    /// </summary>
    public void Activate()
    {
        OnVisual.SetActive(true);
    }

    /// <summary>
    /// Method responsible for deactivation the tier marker.
    /// </summary>
    public void Deactivate()
    {
        OnVisual.SetActive(false);
    }
}
