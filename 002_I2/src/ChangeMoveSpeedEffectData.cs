/*
 * Serializable settings holding a move-speed effect's multiplier.
 */
using System;

[Serializable]
public class ChangeMoveSpeedEffectData : StatusEffectData 
{
	public float SpeedMultiplier;
}
