// Stand-in for the Unity engine (UnityEngine): Object (identity, destroyed-is-null, Destroy, Instantiate by serialised field copy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId;
		internal static readonly SortedDictionary<int, Object> sLive = new SortedDictionary<int, Object>();
		internal int mId;
		internal bool mDestroyed;
		string mName;

		public Object() { Register(); }
		internal void Register() { mId = ++sNextId; sLive[mId] = this; }

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return mName ?? ""; }
		internal virtual void SetName(string aName) { mName = aName; }
		public int GetInstanceID() { return mId; }
		public override int GetHashCode() { return mId; }
		public override bool Equals(object aOther) { Object o = aOther as Object; return (aOther == null || aOther is Object) && this == o; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }
		public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		#region Destroy
		internal static readonly List<Object> sDestroyQueue = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> sDelayedDestroy = new List<KeyValuePair<float, Object>>();

		public static void Destroy(Object aObj, float aDelay = 0f)
		{
			if (!Alive(aObj)) return;
			if (aObj is Transform) { Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead."); return; }
			if (aDelay > 0f) sDelayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + aDelay, aObj));
			else sDestroyQueue.Add(aObj);
		}
		/// <summary>
		/// The second argument is ignored here, so an asset is destroyed like any other object;
		/// Unity refuses to destroy an asset unless that argument is true, and logs an error.
		/// </summary>
		public static void DestroyImmediate(Object aObj, bool aAllowDestroyingAssets = false) { if (Alive(aObj)) aObj.DestroyNow(); }

		internal virtual void DestroyNow() { MarkDestroyed(); }
		internal void MarkDestroyed() { mDestroyed = true; sLive.Remove(mId); }

		internal static void ProcessDestroyQueue()
		{
			for (int i = sDelayedDestroy.Count - 1; i >= 0; i--)
				if (sDelayedDestroy[i].Key <= Time.time) { sDestroyQueue.Add(sDelayedDestroy[i].Value); sDelayedDestroy.RemoveAt(i); }
			while (sDestroyQueue.Count > 0)
			{
				Object[] lBatch = sDestroyQueue.ToArray();
				sDestroyQueue.Clear();
				foreach (Object o in lBatch) if (Alive(o)) o.DestroyNow();
			}
		}
		#endregion

		#region Find
		internal static Object[] AllLive() { return sLive.Values.ToArray(); }
		internal static bool InScene(Object o, bool aIncludeInactive)
		{
			GameObject g = o as GameObject ?? (o is Component c ? c.gameObject : null);
			if (g == null) return true;
			return !g.mIsAsset && (aIncludeInactive || g.activeInHierarchy);
		}
		/// <summary>
		/// Results come in creation order, because sLive is keyed by ids that only count up; Unity
		/// gives no set order.
		/// </summary>
		public static Object[] FindObjectsOfType(Type aType) { return AllLive().Where(o => aType.IsInstanceOfType(o) && InScene(o, false)).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type aType) { return FindObjectsOfType(aType).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static void DontDestroyOnLoad(Object aTarget)
		{
			GameObject g = aTarget as GameObject ?? (aTarget as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.mKeepOnLoad = true;
		}
		#endregion

		#region Instantiate
		public static Object Instantiate(Object aOriginal) { return Clone(aOriginal, null, false, default(Vector3), default(Quaternion), true); }
		public static Object Instantiate(Object aOriginal, Vector3 aPosition, Quaternion aRotation) { return Clone(aOriginal, null, true, aPosition, aRotation, true); }
		public static Object Instantiate(Object aOriginal, Vector3 aPosition, Quaternion aRotation, Transform aParent) { return Clone(aOriginal, aParent, true, aPosition, aRotation, true); }
		public static Object Instantiate(Object aOriginal, Transform aParent, bool aInWorldSpace = false) { return Clone(aOriginal, aParent, false, default(Vector3), default(Quaternion), aInWorldSpace); }
		public static T Instantiate<T>(T aOriginal) where T : Object { return (T)Instantiate((Object)aOriginal); }

		static Object Clone(Object aOriginal, Transform aParent, bool aPose, Vector3 aPos, Quaternion aRot, bool aWorld)
		{
			if (!Alive(aOriginal)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject lSrc = aOriginal as GameObject ?? (aOriginal as Component)?.gameObject;
			var lMap = new Dictionary<Object, Object>();
			if (lSrc == null)
			{
				Object lCopy = NewInstance(aOriginal.GetType());
				lMap[aOriginal] = lCopy;
				CopyFields(aOriginal, lCopy, lMap);
				lCopy.name = aOriginal.name + "(Clone)";
				if (lCopy is ScriptableObject so) so.SendCreated();
				return lCopy;
			}
			GameObject lDst = CloneTree(lSrc, lMap);
			foreach (KeyValuePair<Object, Object> p in lMap.ToArray()) CopyFields(p.Key, p.Value, lMap);
			lDst.name = lSrc.name + "(Clone)";
			Transform t = lDst.transform;
			if (aParent != null) t.SetParentRaw(aParent, aWorld && !aPose);
			if (aPose) { t.position = aPos; t.rotation = aRot; }
			lDst.SendActivation(true);
			return lMap[aOriginal];
		}

		static GameObject CloneTree(GameObject aSrc, Dictionary<Object, Object> aMap)
		{
			GameObject g = new GameObject(aSrc.transform.GetType(), aSrc.name, false);
			g.mActiveSelf = aSrc.mActiveSelf; g.layer = aSrc.layer; g.tag = aSrc.tag;
			aMap[aSrc] = g;
			foreach (Component c in aSrc.mComponents)
			{
				Component d = c is Transform ? g.transform : g.AddComponentRaw(c.GetType());
				aMap[c] = d;
				if (c is Behaviour b) ((Behaviour)d).mEnabled = b.mEnabled;
			}
			Transform st = aSrc.transform, dt = g.transform;
			dt.mLocalPosition = st.mLocalPosition; dt.mLocalRotation = st.mLocalRotation; dt.mLocalScale = st.mLocalScale;
			foreach (Transform ch in st.mChildren) CloneTree(ch.gameObject, aMap).transform.SetParentRaw(dt, false);
			return g;
		}

		internal static Object NewInstance(Type aType)
		{
			Object o;
			if (aType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				o = (Object)RuntimeHelpers.GetUninitializedObject(aType);
				o.Register();
			}
			else o = (Object)Activator.CreateInstance(aType, true);
			FillDefaults(o);
			return o;
		}
		#endregion

		#region Serialised fields (shared by Instantiate and the asset loader)
		static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> sSerializable = new Dictionary<Type, bool>();

		// Types of the stand-in engine itself: their whole state is copied (Unity copies native state).
		internal static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t.Assembly == typeof(Object).Assembly; }
		static bool IsCoreBase(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform); }

		internal static FieldInfo[] SerializedFields(Type aType)
		{
			FieldInfo[] r;
			if (sFields.TryGetValue(aType, out r)) return r;
			var l = new List<FieldInfo>();
			for (Type b = aType; b != null && b != typeof(object) && !IsCoreBase(b); b = b.BaseType)
			{
				bool lEngine = IsEngineType(b);
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!lEngine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !IsSerializable(f.FieldType))) continue;
					l.Add(f);
				}
			}
			return sFields[aType] = l.ToArray();
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		internal static bool IsSerializable(Type t)
		{
			bool r;
			if (sSerializable.TryGetValue(t, out r)) return r;
			sSerializable[t] = false;
			Type e = ElementType(t);
			if (e != null) r = ElementType(e) == null && IsSerializable(e);
			else r = t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && IsEngineType(t))
				|| (!t.IsAbstract && !t.IsInterface && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t)
					&& (t.Namespace == null || !t.Namespace.StartsWith("System")));
			return sSerializable[t] = r;
		}

		// As Unity's serialiser does, a script's serialised fields are never null: strings are empty, arrays and lists
		// empty, [Serializable] classes constructed (nested up to Unity's depth limit).
		internal static void FillDefaults(object aObj, int aDepth = 0)
		{
			if (aDepth > 7) return;
			foreach (FieldInfo f in SerializedFields(aObj.GetType()))
			{
				Type t = f.FieldType;
				if (t.IsValueType || IsEngineType(f.DeclaringType)) continue;
				object v = f.GetValue(aObj);
				bool lNested = t != typeof(string) && ElementType(t) == null && !typeof(Object).IsAssignableFrom(t) && !IsEngineType(t);
				if (v != null) { if (lNested) FillDefaults(v, aDepth + 1); continue; }
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (ElementType(t) != null) v = Activator.CreateInstance(t);
				else if (lNested && t.GetConstructor(Type.EmptyTypes) != null) { v = Activator.CreateInstance(t); FillDefaults(v, aDepth + 1); }
				if (v != null) f.SetValue(aObj, v);
			}
		}

		internal static void CopyFields(object aSrc, object aDst, Dictionary<Object, Object> aMap)
		{
			foreach (FieldInfo f in SerializedFields(aSrc.GetType()))
				f.SetValue(aDst, CloneValue(f.GetValue(aSrc), aMap, 0));
		}

		static object CloneValue(object v, Dictionary<Object, Object> aMap, int aDepth)
		{
			if (v == null || v is string || v is Delegate) return v;
			if (v is Object o) { Object m; return aMap != null && aMap.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || aDepth > 10) return v;
			if (v is Array a)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), aMap, aDepth + 1), i);
				return c;
			}
			if (v is IDictionary d)
			{
				IDictionary c = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry de in d) c[de.Key] = CloneValue(de.Value, aMap, aDepth + 1);
				return c;
			}
			if (v is IList l && t.IsGenericType)
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object x in l) c.Add(CloneValue(x, aMap, aDepth + 1));
				return c;
			}
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
			if (t.IsValueType && SerializedFields(t).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum)) return v;
			object lCopy = t.IsValueType || t.GetConstructor(Type.EmptyTypes) == null ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t);
			foreach (FieldInfo f in SerializedFields(t)) f.SetValue(lCopy, CloneValue(f.GetValue(v), aMap, aDepth + 1));
			return lCopy;
		}
		#endregion
	}
}
