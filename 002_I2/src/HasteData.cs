/*
 * Tuning for Haste: move speed multiplier, weapon trail material and the name of the looping
 * sound.
 */
using UnityEngine;
using FrimaEngine;

public class HasteData : PowerData {
	public float PowerChargeRateMultiplier = 0.0f;
	public Material m_WeaponMaterial;
	public float MoveSpeedMultiplier = 2.0f;
	public string m_MagicLoopSfxLinkage = "MagicLoop_SFX";
}
