/*
 * Each frame, forces the object's up axis back to world up.
 */
using UnityEngine;

public class EnemyFire : MonoBehaviour
{
    void Update()
    {
        transform.up = Vector3.up;
    }
}
