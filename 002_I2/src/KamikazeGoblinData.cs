/// <summary>
/// Tuning for the kamikaze goblin: explosion delay and radius, and the distance to its target at
/// which it stops and goes KO.
/// </summary>
public class KamikazeGoblinData : EnemyData
{
	public float ExplosionDelay = 1f;

	public float ExplosionRadius = 3.5f;

	public float ExplosionTriggerDist = 2.5f;
}
