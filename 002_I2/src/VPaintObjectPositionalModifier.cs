/*
 * Delegate that maps a color and a distance to a new Color.
 */
using UnityEngine;

public delegate Color VPaintObjectPositionalModifier(Color color, float distance);
