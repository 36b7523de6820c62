// Stand-in for the Crittercism crash-reporting SDK (CrittercismAndroid, CrittercismIOS, namespace Crittercism): records what it is sent.
// Tests read Crittercism.CrittercismRecord.Entries: one line per call, "Init <appID>", "Begin <name>", "End <name>", "Fail <name>",
// "Breadcrumb <text>".
using System.Collections.Generic;

namespace Crittercism
{
	public static class CrittercismRecord
	{
		public static readonly List<string> Entries = new List<string>();

		internal static void Add(string aKind, string aText)
		{
			lock (Entries)
			{
				Entries.Add(aKind + " " + aText);
			}
		}
	}
}

public static class CrittercismAndroid
{
	public static void Init(string appID) { Crittercism.CrittercismRecord.Add("Init", appID); }
	public static void BeginTransaction(string name) { Crittercism.CrittercismRecord.Add("Begin", name); }
	public static void EndTransaction(string name) { Crittercism.CrittercismRecord.Add("End", name); }
	public static void FailTransaction(string name) { Crittercism.CrittercismRecord.Add("Fail", name); }
	public static void LeaveBreadcrumb(string breadcrumb) { Crittercism.CrittercismRecord.Add("Breadcrumb", breadcrumb); }
}

public static class CrittercismIOS
{
	public static void Init(string appID) { Crittercism.CrittercismRecord.Add("Init", appID); }
	public static void BeginTransaction(string name) { Crittercism.CrittercismRecord.Add("Begin", name); }
	public static void EndTransaction(string name) { Crittercism.CrittercismRecord.Add("End", name); }
	public static void FailTransaction(string name) { Crittercism.CrittercismRecord.Add("Fail", name); }
	public static void LeaveBreadcrumb(string breadcrumb) { Crittercism.CrittercismRecord.Add("Breadcrumb", breadcrumb); }
}
