/*
 * Damage-over-time effect that sets each hit's sound to the fire trail sound before dealing it.
 */
using UnityEngine;

public class FireTrailDamageOverTimeEffect : DamageOverTimeEffect
{
	protected override void GiveHit(HitData aHitData)
	{
		aHitData.HitSoundName ="Lava_Bloblin_Fire_Trail_Damage_SFX";
		base.GiveHit(aHitData);
	}
}
