/// <summary>
/// ICrittercism on the Android crash-reporting SDK (CrittercismAndroid).
/// </summary>
public class CrittercismAndroidController : ICrittercism
{
	/// <summary>
	/// Each method passes its argument unchanged to the static Android SDK call of the same role.
	/// </summary>
	public void Init(string aAppID)
	{
		CrittercismAndroid.Init(aAppID);
	}

	public void BeginTransaction(string aName)
	{
		CrittercismAndroid.BeginTransaction(aName);
	}

	public void EndTransaction(string aName)
	{
		CrittercismAndroid.EndTransaction(aName);
	}

	public void FailTransaction(string aName)
	{
		CrittercismAndroid.FailTransaction(aName);
	}

	/// <summary>
	/// The interface's breadcrumb call maps onto the SDK's LeaveBreadcrumb, which receives aName.
	/// </summary>
	public void LoggingBreadcrumbs(string aName)
	{
		CrittercismAndroid.LeaveBreadcrumb(aName);
	}
}
