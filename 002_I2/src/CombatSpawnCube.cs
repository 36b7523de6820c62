/*
 * Component holding a single RData combat configuration reference, nothing else.
 */
using UnityEngine;
using FrimaEngine;

public class CombatSpawnCube : MonoBehaviour 
{
    public RData CombatConfig;
}
