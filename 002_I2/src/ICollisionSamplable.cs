/*
 * Exposes an event raised with a GameObject when the implementer is disabled.
 */
using UnityEngine;

public interface ICollisionSamplable
{
    event System.Action<GameObject> OnDisabled;
}
