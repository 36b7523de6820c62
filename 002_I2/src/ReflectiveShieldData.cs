/*
 * Reflective Shield settings; the negative multiplier is copied into the knight's received-damage
 * modifier.
 */
using FrimaEngine;
using UnityEngine;

public class ReflectiveShieldData : PowerData
{
	public float DamageMultiplier = -0.3f;
}
