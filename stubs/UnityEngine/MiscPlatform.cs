// Stand-in for the Unity engine (UnityEngine): NavMesh (straight paths), AndroidJavaObject (no Java: calls return default values).
using System;

namespace UnityEngine
{
	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	public static class NavMesh
	{
		// No walkable surface is known, so the path is the straight segment between the two points.
		public static bool CalculatePath(Vector3 aSource, Vector3 aTarget, int aAreaMask, NavMeshPath aPath)
		{
			aPath.corners = new Vector3[] { aSource, aTarget };
			return true;
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly object[] mArgs;
		public AndroidJavaObject(string aClassName, params object[] aArgs) { className = aClassName; mArgs = aArgs; }
		public string className { get; private set; }
		public void Call(string aMethod, params object[] aArgs) { }
		// The device's file system answers android.os.StatFs(path).getAvailableBytes(); other calls give default values.
		public T Call<T>(string aMethod, params object[] aArgs)
		{
			if (className == "android.os.StatFs" && aMethod == "getAvailableBytes" && typeof(T) == typeof(long))
				return (T)(object)new System.IO.DriveInfo(System.IO.Path.GetFullPath((string)mArgs[0])).AvailableFreeSpace;
			return default(T);
		}
		public T Get<T>(string aField) { return default(T); }
		public void Dispose() { }
	}
}
