/// <summary>
/// ICrittercism on the iOS crash-reporting SDK (CrittercismIOS).
/// </summary>
public class CrittercismiOSController : ICrittercism
{
	/// <summary>
	/// Each member forwards its string as it stands to the matching static call of the iOS SDK.
	/// </summary>
	public void Init(string aAppID)
	{
		CrittercismIOS.Init(aAppID);
	}

	public void BeginTransaction(string aName)
	{
		CrittercismIOS.BeginTransaction(aName);
	}

	public void EndTransaction(string aName)
	{
		CrittercismIOS.EndTransaction(aName);
	}

	public void FailTransaction(string aName)
	{
		CrittercismIOS.FailTransaction(aName);
	}

	/// <summary>
	/// LoggingBreadcrumbs is carried out by the SDK's LeaveBreadcrumb, with aName as the
	/// breadcrumb.
	/// </summary>
	public void LoggingBreadcrumbs(string aName)
	{
		CrittercismIOS.LeaveBreadcrumb(aName);
	}
}
