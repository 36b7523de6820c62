/// <summary>
/// Outcome of an asynchronous operation, either SUCCESS (0) or ERROR (1).
/// </summary>
public enum EAsyncResult
{
	SUCCESS,
	ERROR,
}
