/*
 * Declares calls for startup with an app ID, named transactions and breadcrumb logging.
 */
using UnityEngine;

public interface ICrittercism {
	
	void Init(string aAppID);
	void BeginTransaction(string aName);
	void EndTransaction(string aName);
	void FailTransaction(string aName);
	void LoggingBreadcrumbs(string aName);
}
