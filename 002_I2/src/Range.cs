/// <summary>
/// Serializable min and max pairs, in float and int forms.
/// </summary>
[System.Serializable]
public class Range
{
	public float	Min;
	public float	Max;
}

[System.Serializable]
public class RangeInt
{
	public int	Min;
	public int	Max;
}
