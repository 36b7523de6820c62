// Stand-in for the Unity engine (UnityEngine): asset loading (Resources, TextAsset, ScriptableObject) over plain files.
/*
Asset format of the stand-in.
- Assets are files under AssetStandIn.Root (default: the "Assets" folder beside the program, Path.Combine(AppContext.BaseDirectory, "Assets")).
  An asset is addressed by the path the code uses, without extension: a Resources path ("Combat/CombatCamera") is
  Root/Combat/CombatCamera.json; an asset bundle is a FOLDER of such files: while it is open (AddBundleRoot) its assets
  load by their paths inside it.
- A file that is not .json (for example x.txt, x.bytes) loads as a TextAsset (bytes; text is UTF-8).
- A .json file holds one asset: {"type":"<C# type name>", "guid":"<optional>", "name":"<optional, default the file name>", ...fields}.
  The type is found by name among the loaded types (global-namespace types of the game first, then UnityEngine types, then full names).
  ScriptableObject or any other Object: its serialised fields (public or [SerializeField], any base class, also the names of
  [FormerlySerializedAs]) under their C# names; where no field has the name, a settable property of that name is used.
  Values: numbers, booleans, strings; enums by name ("A, B" for flags) or number; arrays and List<T> as JSON arrays;
  [Serializable] classes and structs, Vector3/Color/... as objects ({"x":1,"y":2,"z":3}); nested freely.
  A reference to another asset: {"asset":"<path>"} (Resources-style path from Root) or {"guid":"<guid>"}.
  A TextAsset in JSON: {"type":"TextAsset","text":"..."}.
- A GameObject (prefab):
  {"type":"GameObject","name":..,"active":true,"layer":0,"tag":"Untagged",
   "components":[{"type":"<component type>","enabled":true,"fields":{...}}],
   "children":[ {same shape, "type" may be left out} ]}
  The Transform is a component of type "Transform" or "RectTransform" (fields localPosition, localEulerAngles or
  localRotation, localScale, and the RectTransform ones); it may be left out. Inside a prefab, a reference to one of its own
  objects is {"ref":"<child/path from the prefab root, '' for the root>","component":"<type name; left out for the GameObject>"}.
  A GameObject given where a Component type is expected stands for that component of it (as in Unity).
- Loaded assets are cached (the same object each time) until unloaded; prefab assets are outside the scene (no messages);
  Instantiate makes scene copies.
*/
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
	public static class AssetStandIn
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Assets");
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static Dictionary<string, string> sGuids;
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
		static readonly Dictionary<Type, Dictionary<string, FieldInfo>> sFieldsByName = new Dictionary<Type, Dictionary<string, FieldInfo>>();

		// Folders of the opened asset bundles: searched after Root, by path and by guid.
		static readonly List<string> sBundleRoots = new List<string>();

		#region Public API
		public static void AddBundleRoot(string aFolder) { if (!sBundleRoots.Contains(aFolder)) { sBundleRoots.Add(aFolder); sGuids = null; } }
		public static void RemoveBundleRoot(string aFolder) { if (sBundleRoots.Remove(aFolder)) sGuids = null; }

		// aPath: relative to Root or to an opened bundle (or absolute), without extension.
		public static Object Load(string aPath, Type aType)
		{
			string lFile = new[] { Root }.Concat(sBundleRoots).Select(r => FindFile(Path.Combine(r, aPath))).FirstOrDefault(f => f != null);
			return lFile == null ? null : Adapt(LoadFile(lFile), aType ?? typeof(Object));
		}
		public static Object LoadByGuid(string aGuid)
		{
			if (sGuids == null)
			{
				sGuids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (string lRoot in new[] { Root }.Concat(sBundleRoots).Where(Directory.Exists))
					foreach (string f in Directory.EnumerateFiles(lRoot, "*.json", SearchOption.AllDirectories))
					{
						string lText = File.ReadAllText(f);
						if (lText.IndexOf("\"guid\"", StringComparison.Ordinal) < 0) continue;
						using (JsonDocument d = JsonDocument.Parse(lText))
							if (d.RootElement.ValueKind == JsonValueKind.Object && d.RootElement.TryGetProperty("guid", out JsonElement g) && g.ValueKind == JsonValueKind.String)
								sGuids[g.GetString()] = f;
					}
			}
			string lPath;
			return aGuid != null && sGuids.TryGetValue(aGuid, out lPath) ? LoadFile(lPath) : null;
		}
		public static void Unload(Object aAsset)
		{
			foreach (string k in sCache.Where(p => ReferenceEquals(p.Value, aAsset)).Select(p => p.Key).ToArray()) sCache.Remove(k);
		}
		// Unloads the assets that nothing references any more (what Resources.UnloadUnusedAssets does): the cache and the
		// registry of live objects let go of them for a garbage collection; the ones still referenced come back.
		public static void UnloadUnused()
		{
			List<KeyValuePair<string, WeakReference>> lWeak = Release();
			GC.Collect(); GC.WaitForPendingFinalizers(); GC.Collect();
			foreach (var p in lWeak)
			{
				Object o = p.Value.Target as Object;
				if (o == null) continue;
				sCache[p.Key] = o;
				foreach (Object x in Owned(o)) if (!x.mDestroyed) Object.sLive[x.mId] = x;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static List<KeyValuePair<string, WeakReference>> Release()
		{
			var l = new List<KeyValuePair<string, WeakReference>>();
			foreach (var p in sCache) { l.Add(new KeyValuePair<string, WeakReference>(p.Key, new WeakReference(p.Value))); foreach (Object o in Owned(p.Value)) Object.sLive.Remove(o.mId); }
			sCache.Clear();
			return l;
		}
		static IEnumerable<Object> Owned(Object o)
		{
			GameObject g = o as GameObject;
			return g == null ? new[] { o } : g.Descendants(true).SelectMany(x => new Object[] { x }.Concat(x.mComponents));
		}
		public static Type ResolveType(string aName)
		{
			Type t;
			if (aName == null) return null;
			if (sTypes.TryGetValue(aName, out t)) return t;
			Type[] lOwn = typeof(Object).Assembly.GetTypes();
			t = lOwn.FirstOrDefault(x => x.Namespace == null && x.Name == aName)
				?? lOwn.FirstOrDefault(x => x.Namespace == "UnityEngine" && x.Name == aName)
				?? lOwn.FirstOrDefault(x => x.FullName == aName)
				?? lOwn.FirstOrDefault(x => x.Name == aName && !x.IsNested)
				?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(aName)).FirstOrDefault(x => x != null);
			return sTypes[aName] = t;
		}
		internal static void Clear() { sCache.Clear(); sGuids = null; sBundleRoots.Clear(); }
		#endregion

		#region Files
		internal static string FindFile(string aBase)
		{
			foreach (string f in new[] { aBase + ".json", aBase, aBase + ".txt", aBase + ".bytes" })
				if (File.Exists(f)) return Path.GetFullPath(f);
			return null;
		}

		internal static Object LoadFile(string aFile)
		{
			Object o;
			if (sCache.TryGetValue(aFile, out o) && o) return o;
			string lName = Path.GetFileNameWithoutExtension(aFile);
			if (!aFile.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
			{
				TextAsset t = new TextAsset { mBytes = File.ReadAllBytes(aFile), name = lName };
				return sCache[aFile] = t;
			}
			using (JsonDocument d = JsonDocument.Parse(File.ReadAllText(aFile), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				JsonElement e = d.RootElement;
				Type lType = ResolveType(Str(e, "type") ?? "GameObject");
				if (lType == null || !typeof(Object).IsAssignableFrom(lType)) { Debug.LogError("Asset " + aFile + ": unknown type " + Str(e, "type")); return null; }
				if (lType == typeof(GameObject)) return sCache[aFile] = ReadPrefab(e, lName);
				o = Object.NewInstance(lType);
				o.name = Str(e, "name") ?? lName;
				sCache[aFile] = o;
				if (o is TextAsset ta) ta.mBytes = Encoding.UTF8.GetBytes(Str(e, "text") ?? "");
				else Fill(o, e, null, true);
				if (o is ScriptableObject so) so.SendCreated();
				return o;
			}
		}

		static string Str(JsonElement e, string aName)
		{
			JsonElement v;
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(aName, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		internal static Object Adapt(Object o, Type aType)
		{
			if (o == null || aType.IsInstanceOfType(o)) return o;
			if (o is GameObject g && typeof(Component).IsAssignableFrom(aType)) return g.GetComponent(aType);
			if (o is Component c && aType == typeof(GameObject)) return c.gameObject;
			return null;
		}
		#endregion

		#region Prefabs
		static GameObject ReadPrefab(JsonElement e, string aName)
		{
			var lFills = new List<KeyValuePair<object, JsonElement>>();
			GameObject lRoot = Build(e, aName, lFills);
			foreach (var p in lFills) Fill(p.Key, p.Value, lRoot, false);
			return lRoot;
		}

		static GameObject Build(JsonElement e, string aName, List<KeyValuePair<object, JsonElement>> aFills)
		{
			JsonElement lComps, lChildren, v;
			bool lHasComps = e.TryGetProperty("components", out lComps) && lComps.ValueKind == JsonValueKind.Array;
			Type lTr = lHasComps && lComps.EnumerateArray().Any(c => Str(c, "type") == "RectTransform") ? typeof(RectTransform) : typeof(Transform);
			GameObject g = new GameObject(lTr, Str(e, "name") ?? aName, true);
			if (e.TryGetProperty("active", out v)) g.mActiveSelf = v.GetBoolean();
			if (e.TryGetProperty("layer", out v)) g.layer = v.GetInt32();
			g.tag = Str(e, "tag") ?? "Untagged";
			if (lHasComps)
				foreach (JsonElement c in lComps.EnumerateArray())
				{
					Type t = ResolveType(Str(c, "type"));
					if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Prefab " + g.name + ": unknown component " + Str(c, "type")); continue; }
					Component lComp = typeof(Transform).IsAssignableFrom(t) ? g.transform : g.AddComponentRaw(t);
					if (lComp is Behaviour b && c.TryGetProperty("enabled", out v)) b.mEnabled = v.GetBoolean();
					if (c.TryGetProperty("fields", out v)) aFills.Add(new KeyValuePair<object, JsonElement>(lComp, v));
				}
			if (e.TryGetProperty("children", out lChildren))
				foreach (JsonElement c in lChildren.EnumerateArray()) Build(c, "GameObject", aFills).transform.SetParentRaw(g.transform, false);
			return g;
		}
		#endregion

		#region Values
		static Dictionary<string, FieldInfo> FieldsByName(Type aType)
		{
			Dictionary<string, FieldInfo> d;
			if (sFieldsByName.TryGetValue(aType, out d)) return d;
			d = new Dictionary<string, FieldInfo>();
			for (Type b = aType; b != null && b != typeof(Object) && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!d.ContainsKey(f.Name)) d[f.Name] = f;
					foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
						if (!d.ContainsKey(a.oldName)) d[a.oldName] = f;
				}
			return sFieldsByName[aType] = d;
		}

		static readonly HashSet<string> sHeader = new HashSet<string> { "type", "guid", "name" };

		static void Fill(object aTarget, JsonElement e, GameObject aPrefab, bool aTop)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			Type t = aTarget.GetType();
			Dictionary<string, FieldInfo> lFields = FieldsByName(t);
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (aTop && sHeader.Contains(p.Name)) continue;
				FieldInfo f;
				try
				{
					if (lFields.TryGetValue(p.Name, out f)) { f.SetValue(aTarget, Read(p.Value, f.FieldType, aPrefab)); continue; }
					PropertyInfo lProp = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (lProp != null && lProp.CanWrite) lProp.SetValue(aTarget, Read(p.Value, lProp.PropertyType, aPrefab));
					else Debug.LogWarning("Asset: " + t.Name + " has no field " + p.Name);
				}
				catch (Exception ex) when (!(ex is OutOfMemoryException)) { Debug.LogError("Asset: cannot read " + t.Name + "." + p.Name + ": " + ex.Message); }
			}
		}

		static object Read(JsonElement e, Type t, GameObject aPrefab)
		{
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t.IsEnum)
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
			if (t.IsPrimitive)
			{
				double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), System.Globalization.CultureInfo.InvariantCulture) : e.GetDouble();
				return t == typeof(char) ? (object)(char)d : Convert.ChangeType(d, t, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(t)) return ReadReference(e, t, aPrefab);
			Type lElem = Object.ElementType(t);
			if (lElem != null)
			{
				var l = e.EnumerateArray().Select(x => Read(x, lElem, aPrefab)).ToArray();
				if (t.IsArray) { Array a = Array.CreateInstance(lElem, l.Length); for (int i = 0; i < l.Length; i++) a.SetValue(l[i], i); return a; }
				IList lList = (IList)Activator.CreateInstance(t);
				foreach (object x in l) lList.Add(x);
				return lList;
			}
			if (typeof(IDictionary).IsAssignableFrom(t) && t.IsGenericType)
			{
				IDictionary d = (IDictionary)Activator.CreateInstance(t);
				Type[] lArgs = t.GetGenericArguments();
				foreach (JsonProperty p in e.EnumerateObject()) d[lArgs[0].IsEnum ? Enum.Parse(lArgs[0], p.Name) : Convert.ChangeType(p.Name, lArgs[0])] = Read(p.Value, lArgs[1], aPrefab);
				return d;
			}
			object o = t.IsValueType ? Activator.CreateInstance(t)
				: t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) Object.FillDefaults(o, 1);
			Fill(o, e, aPrefab, false);
			return o;
		}

		static Object ReadReference(JsonElement e, Type t, GameObject aPrefab)
		{
			if (e.ValueKind == JsonValueKind.String) return Load(e.GetString(), t);
			string lAsset = Str(e, "asset"), lGuid = Str(e, "guid"), lRef = Str(e, "ref");
			if (lAsset != null) return Load(lAsset, t);
			if (lGuid != null) return Adapt(LoadByGuid(lGuid), t);
			if (lRef != null && aPrefab != null)
			{
				Transform lTr = lRef.Length == 0 ? aPrefab.transform : aPrefab.transform.Find(lRef);
				if (lTr == null) { Debug.LogWarning("Prefab " + aPrefab.name + ": no child " + lRef); return null; }
				string lComp = Str(e, "component");
				return Adapt(lComp == null ? lTr.gameObject : lTr.GetComponent(ResolveType(lComp)), t);
			}
			return null;
		}
		#endregion
	}

	public class TextAsset : Object
	{
		internal byte[] mBytes = new byte[0];
		public TextAsset() { }
		public TextAsset(string aText) { mBytes = Encoding.UTF8.GetBytes(aText ?? ""); }
		public byte[] bytes { get { return mBytes; } }
		public string text { get { return new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type aType)
		{
			if (aType == null || !typeof(ScriptableObject).IsAssignableFrom(aType) || aType.IsAbstract) { Debug.LogError("CreateInstance: invalid type " + aType); return null; }
			ScriptableObject o = (ScriptableObject)NewInstance(aType);
			o.SendCreated();
			return o;
		}
		public static ScriptableObject CreateInstance(string aClassName) { return CreateInstance(AssetStandIn.ResolveType(aClassName)); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal void SendCreated()
		{
			MonoBehaviour.Messages m = MonoBehaviour.GetMessages(GetType());
			MonoBehaviour.Call(this, m.Awake);
			MonoBehaviour.Call(this, m.OnEnable);
		}
		internal override void DestroyNow()
		{
			MonoBehaviour.Messages m = MonoBehaviour.GetMessages(GetType());
			MonoBehaviour.Call(this, m.OnDisable);
			MonoBehaviour.Call(this, m.OnDestroy);
			MarkDestroyed();
		}
	}

	public static class Resources
	{
		public static Object Load(string aPath) { return AssetStandIn.Load(aPath, typeof(Object)); }
		public static Object Load(string aPath, Type aType) { return AssetStandIn.Load(aPath, aType); }
		public static T Load<T>(string aPath) where T : Object { return (T)AssetStandIn.Load(aPath, typeof(T)); }
		public static void UnloadAsset(Object aAsset)
		{
			if (aAsset is GameObject || aAsset is Component) { Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles"); return; }
			AssetStandIn.Unload(aAsset);
		}
		public static AsyncOperation UnloadUnusedAssets() { AssetStandIn.UnloadUnused(); return new AsyncOperation { mDone = true }; }
		public static Object[] FindObjectsOfTypeAll(Type aType) { return Object.AllLive().Where(aType.IsInstanceOfType).ToArray(); }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.AllLive().OfType<T>().ToArray(); }
	}
}
