/// <summary>
/// How a battle ended: Win, Lose, Quit or QuitTryPower, numbered 0 to 3.
/// </summary>
public enum EBattleResult
{
	Win,
	Lose,
	Quit,
	QuitTryPower
}
