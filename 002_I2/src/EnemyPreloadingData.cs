/// <summary>
/// Pairs an enemy identifier with how many instances to preload.
/// </summary>
[System.Serializable]
public class EnemyPreloadingData
{
    public EEnemy Enemy;
    public int Quantity;
}
