/// <summary>
/// Battle categories from NONE (0) through EASY, REGULAR, HARD, BOSS and DAILY.
/// </summary>
public enum EBattleType
{
	NONE,
	EASY,
	REGULAR,
	HARD,
	BOSS, 
	DAILY
}
