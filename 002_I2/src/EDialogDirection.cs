/// <summary>
/// Sides a dialog can point toward: None, Left, Right or Both.
/// </summary>
public enum EDialogDirection
{
	None,
	Left,
	Right,
	Both
}
