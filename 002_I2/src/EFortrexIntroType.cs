/// <summary>
/// Kinds of intro, NoIntro through CaveOfGloom, numbered 0 to 4.
/// </summary>
public enum EFortrexIntroType
{
	NoIntro,
	Fortrex,
	OnFoot,
	KnightVehicle,
	CaveOfGloom,
}
