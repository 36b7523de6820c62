/*
 * Turns an effect zone into an acid puddle. Each character entering it gets a damage-over-time
 * status built from spider goblin data. The puddle returns itself to its FX pool group when the
 * spawn manager reports that the fight is done.
 */
using UnityEngine;
using FrimaEngine;

public class AcidPuddle : EffectZone
{
	private string mPoolGroupName;

	public void Init(SpiderGoblinData aData, int aDamage, string aPoolGroupName)
	{
		mPoolGroupName = aPoolGroupName;
		DamageOverTimeData tmpData = new DamageOverTimeData();

		tmpData.HitFrequency = aData.AcidPuddleHitFrequency;
		tmpData.m_StatusClass = typeof(DamageOverTimeEffect);
		tmpData.HitDamage = aDamage;
		tmpData.SoundOnHit = "Spider_Puddle_Damage_SFX";

		AddStatus(tmpData);
		// Both OnDisable and OnFightDone remove this handler, so it does not stay subscribed after
		// the puddle is disabled or pooled.
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFightDone;
	}

	public override void OnDisable()
	{
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
		base.OnDisable();
	}

	private void OnFightDone()
	{
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
		MonoSingleton<FXManager>.Instance.AddToPool( gameObject,mPoolGroupName);
	}
}
