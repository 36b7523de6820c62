// Stand-in for the Unity engine (UnityEngine): Debug, PlayerPrefs, Screen, SystemInfo, Profiler, QualitySettings and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object sLock = new object();

		static void Write(LogType aType, object aMessage, string aStack)
		{
			string lText = aMessage == null ? "Null" : aMessage.ToString();
			lock (sLock)
			{
				string lPrefix = aType == LogType.Log ? "" : "[" + aType + "] ";
				Console.WriteLine(lPrefix + lText + (string.IsNullOrEmpty(aStack) ? "" : Environment.NewLine + aStack));
			}
			Application.RaiseLog(lText, aStack ?? "", aType);
		}
		public static void Log(object aMessage) { Write(LogType.Log, aMessage, null); }
		/// <summary>
		/// The context argument is ignored here, while in Unity it links the message to that object
		/// in the Editor console.
		/// </summary>
		public static void Log(object aMessage, Object aContext) { Write(LogType.Log, aMessage, null); }
		public static void LogWarning(object aMessage) { Write(LogType.Warning, aMessage, null); }
		public static void LogWarning(object aMessage, Object aContext) { Write(LogType.Warning, aMessage, null); }
		public static void LogError(object aMessage) { Write(LogType.Error, aMessage, null); }
		public static void LogError(object aMessage, Object aContext) { Write(LogType.Error, aMessage, null); }
		public static void LogException(Exception aException) { Write(LogType.Exception, aException.GetType().Name + ": " + aException.Message, aException.StackTrace); }
		public static void LogException(Exception aException, Object aContext) { LogException(aException); }
		/// <summary>
		/// The line and ray overloads in this stub draw nothing, while Unity draws them in the
		/// Scene view.
		/// </summary>
		public static void DrawLine(Vector3 aStart, Vector3 aEnd) { }
		public static void DrawLine(Vector3 aStart, Vector3 aEnd, Color aColor, float aDuration = 0f, bool aDepthTest = true) { }
		public static void DrawRay(Vector3 aStart, Vector3 aDir) { }
		public static void DrawRay(Vector3 aStart, Vector3 aDir, Color aColor, float aDuration = 0f, bool aDepthTest = true) { }
		public static void Break() { Write(LogType.Warning, "Debug.Break (the stand-in does not pause)", null); }
	}

	// Kept in <persistent data path>/PlayerPrefs.json: {"int":{..},"float":{..},"string":{..}}.
	public static class PlayerPrefs
	{
		sealed class Store { public Dictionary<string, int> @int { get; set; } = new Dictionary<string, int>(); public Dictionary<string, float> @float { get; set; } = new Dictionary<string, float>(); public Dictionary<string, string> @string { get; set; } = new Dictionary<string, string>(); }
		static Store sStore;
		static string sLoadedFrom;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Store Data
		{
			get
			{
				if (sStore == null || sLoadedFrom != FilePath)
				{
					sLoadedFrom = FilePath;
					sStore = File.Exists(sLoadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(sLoadedFrom)) : new Store();
				}
				return sStore;
			}
		}
		static void Remove(string aKey) { Data.@int.Remove(aKey); Data.@float.Remove(aKey); Data.@string.Remove(aKey); }
		/// <summary>
		/// Each setter writes the whole file at once here, while Unity keeps changes in memory
		/// until Save is called or the application quits.
		/// </summary>
		public static void SetInt(string aKey, int aValue) { Remove(aKey); Data.@int[aKey] = aValue; Save(); }
		public static void SetFloat(string aKey, float aValue) { Remove(aKey); Data.@float[aKey] = aValue; Save(); }
		public static void SetString(string aKey, string aValue) { Remove(aKey); Data.@string[aKey] = aValue ?? ""; Save(); }
		public static int GetInt(string aKey, int aDefault = 0) { int v; return Data.@int.TryGetValue(aKey, out v) ? v : aDefault; }
		public static float GetFloat(string aKey, float aDefault = 0f) { float v; return Data.@float.TryGetValue(aKey, out v) ? v : aDefault; }
		public static string GetString(string aKey, string aDefault = "") { string v; return Data.@string.TryGetValue(aKey, out v) ? v : aDefault; }
		public static bool HasKey(string aKey) { return Data.@int.ContainsKey(aKey) || Data.@float.ContainsKey(aKey) || Data.@string.ContainsKey(aKey); }
		public static void DeleteKey(string aKey) { Remove(aKey); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
	public sealed class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// This stub starts at a fixed 1920 by 1080, while Unity reports the real window or display
		/// size.
		/// </summary>
		static int sWidth = 1920, sHeight = 1080;
		public static int width { get { return sWidth; } }
		public static int height { get { return sHeight; } }
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		/// <summary>
		/// The new size takes effect at once and the full-screen flag is ignored, while Unity
		/// applies the new resolution at the end of the frame.
		/// </summary>
		public static void SetResolution(int aWidth, int aHeight, bool aFullScreen) { sWidth = aWidth; sHeight = aHeight; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// This stub gives a fixed label built from the OS platform, while Unity reports the
		/// hardware's own model name.
		/// </summary>
		public static string deviceModel { get { return "Stand-in device (" + Environment.OSVersion.Platform + ")"; } }
	}

	public static class Profiler
	{
		// Nothing native to measure: the stand-in reports no engine memory for an object.
		public static int GetRuntimeMemorySize(Object aObject) { return 0; }
	}

	public static class QualitySettings
	{
		static int sLevel = 2;
		public static int GetQualityLevel() { return sLevel; }
		/// <summary>
		/// Any index is stored without a range check and no render settings change, while Unity
		/// applies the chosen level's settings.
		/// </summary>
		public static void SetQualityLevel(int aIndex, bool aApplyExpensiveChanges = true) { sLevel = aIndex; }
	}

	#region Attributes
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string aHeader) { header = aHeader; } }
	public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string aTooltip) { tooltip = aTooltip; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() : this(8f) { } public SpaceAttribute(float aHeight) { height = aHeight; } }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float aMin, float aMax) { min = aMin; max = aMax; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type aType) { m_Type0 = aType; }
		public RequireComponent(Type aType, Type aType1) : this(aType) { m_Type1 = aType1; }
		public RequireComponent(Type aType, Type aType1, Type aType2) : this(aType, aType1) { m_Type2 = aType2; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string aItemName) { menuItem = aItemName; } }
	#endregion
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute { public string oldName { get; private set; } public FormerlySerializedAsAttribute(string aOldName) { oldName = aOldName; } }
}
