/*
 * Pooled zone built from lava beetle data. It applies FireTrailDamageOverTimeEffect with a fixed
 * two seconds between hits. It returns itself to its pool group when the spawn manager reports
 * that the fight is done, dropping that subscription then or on disable.
 */
using UnityEngine;
using FrimaEngine;

public class LavaTrail : EffectZone
{
	private string mPoolGroupName;

	public void Init(LavaBeetleData aData, int aDamage, string aPoolGroupName)
	{
		mPoolGroupName = aPoolGroupName;
		DamageOverTimeData tmpData = new DamageOverTimeData();

		tmpData.HitFrequency = 2f;
		tmpData.m_StatusClass = typeof(FireTrailDamageOverTimeEffect);
		tmpData.HitDamage = aDamage;

		AddStatus(tmpData);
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
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, mPoolGroupName);
	}
}
