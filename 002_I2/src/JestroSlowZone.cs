/*
 * Zone built from phase-two data that gives each character entering it two statuses at once. One
 * is a repeating vortex hit at the data's frequency; the other is a move speed multiplier.
 */
using UnityEngine;
using FrimaEngine;

public class JestroSlowZone : EffectZone
{
	public void Init(JestroPhase2Data aData, int aVortexDamage)
	{
		DamageOverTimeData tmpData = new DamageOverTimeData();
		tmpData.HitFrequency = aData.VortexDamageFrequency;
		tmpData.m_StatusClass = typeof(DamageOverTimeEffect);
		tmpData.SoundOnHit = "Hit_VortexOfDarkness";
		tmpData.HitDamage = aVortexDamage;

		AddStatus(tmpData);

		ChangeMoveSpeedEffectData moveData = new ChangeMoveSpeedEffectData();
		moveData.SpeedMultiplier = aData.VortexSpeedMultiplier;
		moveData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
		AddStatus(moveData);
	}
}
