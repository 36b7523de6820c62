/*
 * Whether normals face inward or outward, valued 0 and 1.
 */
using UnityEngine;

public enum ENormalOrientation
{
    Inward,
    Outward,
}
