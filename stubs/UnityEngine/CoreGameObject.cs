// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour (components, active state, tags, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true, mKeepOnLoad, mIsAsset;
		Transform mTransform;
		public int layer;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string aName) : this(typeof(Transform), aName, false) { }
		public GameObject(string aName, params Type[] aComponents) : this(typeof(Transform), aName, false)
		{
			foreach (Type t in aComponents) AddComponent(t);
		}
		internal GameObject(Type aTransformType, string aName, bool aAsset)
		{
			name = aName; mIsAsset = aAsset;
			mTransform = (Transform)AddComponentRaw(aTransformType);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored as the tag and null becomes "Untagged" in this stub, unlike Unity,
		/// which throws a UnityException when the tag is not defined in the tag manager.
		/// </summary>
		public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }
		/// <summary>
		/// A plain string comparison in this stub, so an undefined tag just gives false, unlike
		/// Unity, which logs an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string aTag) { return mTag == aTag; }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy { get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy); } }

		public void SetActive(bool aValue)
		{
			if (mActiveSelf == aValue) return;
			bool lBefore = activeInHierarchy;
			mActiveSelf = aValue;
			if (lBefore != activeInHierarchy) SendActivation(!lBefore);
		}

		// Sends Awake/OnEnable or OnDisable to the subtree whose activeInHierarchy became aActive.
		internal void SendActivation(bool aActive)
		{
			if (mIsAsset || mDestroyed || activeInHierarchy != aActive) return;
			foreach (Component c in mComponents.ToArray())
			{
				if (c.mDestroyed) continue;
				if (aActive) c.OnActivated(); else c.OnDeactivated();
				if (mDestroyed || activeInHierarchy != aActive) return;
			}
			foreach (Transform ch in mTransform.mChildren.ToArray())
				if (ch.gameObject.mActiveSelf) ch.gameObject.SendActivation(aActive);
		}

		#region Components
		internal Component AddComponentRaw(Type aType)
		{
			Component c = (Component)Activator.CreateInstance(aType, true);
			FillDefaults(c);
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour mb && !mIsAsset) MonoBehaviour.sBehaviours.Add(mb);
			return c;
		}

		/// <summary>
		/// This stub adds the component even when the GameObject already has one of a type marked
		/// [DisallowMultipleComponent], unlike Unity, which refuses, logs an error and returns
		/// null.
		/// </summary>
		public Component AddComponent(Type aType)
		{
			if (aType == null || !typeof(Component).IsAssignableFrom(aType) || aType.IsAbstract) { Debug.LogError("AddComponent: invalid type " + aType); return null; }
			foreach (RequireComponent r in aType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = AddComponentRaw(aType);
			if (!mIsAsset && activeInHierarchy) c.OnActivated();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type aType) { foreach (Component c in mComponents) if (aType.IsInstanceOfType(c) && !c.mDestroyed) return c; return null; }
		public T GetComponent<T>() { foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) return t; return default(T); }
		public Component GetComponent(string aType) { return mComponents.FirstOrDefault(c => c.GetType().Name == aType && !c.mDestroyed); }
		public Component[] GetComponents(Type aType) { return mComponents.Where(c => aType.IsInstanceOfType(c) && !c.mDestroyed).ToArray(); }
		public T[] GetComponents<T>() { return mComponents.Where(c => !c.mDestroyed).OfType<T>().ToArray(); }
		public void GetComponents<T>(List<T> aResults) { aResults.Clear(); aResults.AddRange(GetComponents<T>()); }

		internal IEnumerable<GameObject> Descendants(bool aIncludeInactive)
		{
			if (!aIncludeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform ch in mTransform.mChildren.ToArray())
				foreach (GameObject g in ch.gameObject.Descendants(aIncludeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool aIncludeInactive = false) { foreach (GameObject g in Descendants(aIncludeInactive)) { T t = g.GetComponent<T>(); if (t != null) return t; } return default(T); }
		public Component GetComponentInChildren(Type aType, bool aIncludeInactive = false) { return GetComponentsInChildren(aType, aIncludeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool aIncludeInactive = false) { return Descendants(aIncludeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public void GetComponentsInChildren<T>(bool aIncludeInactive, List<T> aResults) { aResults.Clear(); aResults.AddRange(GetComponentsInChildren<T>(aIncludeInactive)); }
		public void GetComponentsInChildren<T>(List<T> aResults) { GetComponentsInChildren(false, aResults); }
		public Component[] GetComponentsInChildren(Type aType, bool aIncludeInactive = false) { return Descendants(aIncludeInactive).SelectMany(g => g.GetComponents(aType)).ToArray(); }
		internal IEnumerable<GameObject> Ancestors(bool aIncludeInactive)
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
				if (aIncludeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
		}
		public T GetComponentInParent<T>() { foreach (GameObject g in Ancestors(false)) { T t = g.GetComponent<T>(); if (t != null) return t; } return default(T); }
		public Component GetComponentInParent(Type aType) { return GetComponentsInParent(aType).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool aIncludeInactive = false) { return Ancestors(aIncludeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public Component[] GetComponentsInParent(Type aType, bool aIncludeInactive = false) { return Ancestors(aIncludeInactive).SelectMany(g => g.GetComponents(aType)).ToArray(); }
		#endregion

		#region Messages
		public void SendMessage(string aMethod, object aValue = null, SendMessageOptions aOptions = SendMessageOptions.RequireReceiver) { Send(new[] { this }, aMethod, aValue, aOptions); }
		public void SendMessage(string aMethod, SendMessageOptions aOptions) { SendMessage(aMethod, null, aOptions); }

		static void Send(IEnumerable<GameObject> aTargets, string aMethod, object aValue, SendMessageOptions aOptions)
		{
			bool lFound = false;
			foreach (GameObject g in aTargets.ToArray())
				foreach (Component c in g.mComponents.ToArray())
				{
					if (!(c is MonoBehaviour) || c.mDestroyed) continue;
					MethodInfo m = MonoBehaviour.FindMethod(c.GetType(), aMethod, 1) ?? MonoBehaviour.FindMethod(c.GetType(), aMethod, 0);
					if (m == null) continue;
					lFound = true;
					MonoBehaviour.Call(c, m, m.GetParameters().Length == 1 ? new[] { aValue } : null);
				}
			if (!lFound && aOptions == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + aMethod + " has no receiver!");
		}
		#endregion

		#region Find
		internal static IEnumerable<GameObject> SceneObjects() { return AllLive().OfType<GameObject>().Where(g => !g.mIsAsset); }
		public static GameObject Find(string aName)
		{
			if (string.IsNullOrEmpty(aName)) return null;
			if (aName.IndexOf('/') < 0) return SceneObjects().FirstOrDefault(g => g.name == aName && g.activeInHierarchy);
			string lPath = aName.TrimStart('/');
			int i = lPath.IndexOf('/');
			string lRoot = i < 0 ? lPath : lPath.Substring(0, i);
			foreach (GameObject g in SceneObjects())
			{
				if (g.mTransform.mParent != null || g.name != lRoot) continue;
				Transform t = i < 0 ? g.mTransform : g.mTransform.Find(lPath.Substring(i + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string aTag) { return FindGameObjectsWithTag(aTag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string aTag) { return FindWithTag(aTag); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string aTag) { return SceneObjects().Where(g => g.mTag == aTag && g.activeInHierarchy).ToArray(); }
		#endregion

		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			if (activeInHierarchy && !mIsAsset)
				foreach (GameObject g in Descendants(false)) foreach (Component c in g.mComponents.ToArray()) c.OnDeactivated();
			// As in Unity: every OnDisable first, then OnDestroy parent before child, components in their order; the Transform goes last.
			foreach (Component c in mComponents.ToArray()) if (!ReferenceEquals(c, mTransform)) c.DestroyComponent();
			foreach (Transform ch in mTransform.mChildren.ToArray()) ch.gameObject.DestroyNow();
			mTransform.DestroyComponent();
			if (mTransform.mParent != null) mTransform.mParent.mChildren.Remove(mTransform);
			MarkDestroyed();
		}
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		internal override string GetName() { return mGameObject != null ? mGameObject.name : base.GetName(); }
		internal override void SetName(string aName) { if (mGameObject != null) mGameObject.name = aName; else base.SetName(aName); }
		public bool CompareTag(string aTag) { return mGameObject.CompareTag(aTag); }

		internal virtual void OnActivated() { }
		internal virtual void OnDeactivated() { }
		internal virtual void DestroyComponent() { MarkDestroyed(); }
		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			if (!mGameObject.mIsAsset && mGameObject.activeInHierarchy) OnDeactivated();
			DestroyComponent();
			mGameObject.mComponents.Remove(this);
		}

		public Component GetComponent(Type aType) { return mGameObject.GetComponent(aType); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(string aType) { return mGameObject.GetComponent(aType); }
		public Component[] GetComponents(Type aType) { return mGameObject.GetComponents(aType); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> aResults) { mGameObject.GetComponents(aResults); }
		public T GetComponentInChildren<T>(bool aIncludeInactive = false) { return mGameObject.GetComponentInChildren<T>(aIncludeInactive); }
		public Component GetComponentInChildren(Type aType, bool aIncludeInactive = false) { return mGameObject.GetComponentInChildren(aType, aIncludeInactive); }
		public T[] GetComponentsInChildren<T>(bool aIncludeInactive = false) { return mGameObject.GetComponentsInChildren<T>(aIncludeInactive); }
		public void GetComponentsInChildren<T>(bool aIncludeInactive, List<T> aResults) { mGameObject.GetComponentsInChildren(aIncludeInactive, aResults); }
		public void GetComponentsInChildren<T>(List<T> aResults) { mGameObject.GetComponentsInChildren(aResults); }
		public Component[] GetComponentsInChildren(Type aType, bool aIncludeInactive = false) { return mGameObject.GetComponentsInChildren(aType, aIncludeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type aType) { return mGameObject.GetComponentInParent(aType); }
		public T[] GetComponentsInParent<T>(bool aIncludeInactive = false) { return mGameObject.GetComponentsInParent<T>(aIncludeInactive); }
		public Component[] GetComponentsInParent(Type aType, bool aIncludeInactive = false) { return mGameObject.GetComponentsInParent(aType, aIncludeInactive); }

		public void SendMessage(string aMethod, object aValue = null, SendMessageOptions aOptions = SendMessageOptions.RequireReceiver) { mGameObject.SendMessage(aMethod, aValue, aOptions); }
		public void SendMessage(string aMethod, SendMessageOptions aOptions) { mGameObject.SendMessage(aMethod, null, aOptions); }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (mGameObject != null && !mGameObject.mIsAsset && mGameObject.activeInHierarchy) OnEnabledChanged(value);
			}
		}
		public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
		internal virtual void OnEnabledChanged(bool aEnabled) { }
	}
}
