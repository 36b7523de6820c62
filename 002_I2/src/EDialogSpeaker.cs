/// <summary>
/// Characters who can speak in dialogs, with None as 0 before them.
/// </summary>
public enum EDialogSpeaker
{
	None,
	Clay,
	Aaron,
	Axl,
	Lance,
	Macy,
	Merlok,
	Jestro, 
	Ava,
	BookOfMonsters,
	BeastMaster,
	Whiparella,
	Lavaria,
	Flama,
	Moltor,
	Moldron}
;
