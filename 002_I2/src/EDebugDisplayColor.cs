/// <summary>
/// Named colors for debug display output, with Default as 0.
/// </summary>
public enum EDebugDisplayColor
{
	Default,
	aqua,
	black,
	blue,
	brown,
	cyan,
	darkblue,
	fuchsia,
	green,
	grey,
	lightblue,
	lime,
	magenta,
	maroon,
	navy,
	olive,
	orange,
	purple,
	red,
	silver,
	teal,
	white,
	yellow
}
