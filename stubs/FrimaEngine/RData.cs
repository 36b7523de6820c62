// Stand-in for the maker's engine library (FrimaEngine): RData asset references, ERData attributes, EnumMapper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace FrimaEngine
{
	// A serialisable reference to an asset, by GUID or by path (folder + name) and type.
	[Serializable]
	public class RData : IDisposable
	{
		public string m_GUID;
		public string m_Path;
		public string m_Name;
		public string m_Type;

		[NonSerialized]
		private UnityEngine.Object mTarget;

		public RData() { }
		public RData(string aGUID) { m_GUID = aGUID; }
		public RData(string aPath, string aName, Type aType)
		{
			m_Path = string.IsNullOrEmpty(aName) ? aPath : aPath.TrimEnd('/') + "/" + aName;
			m_Name = aName;
			m_Type = aType != null ? aType.AssemblyQualifiedName : null;
		}

		public static RData FromPath(string aPath, Type aType)
		{
			RData lData = new RData(aPath, null, aType);
			lData.m_Name = System.IO.Path.GetFileNameWithoutExtension(aPath);
			return lData;
		}

		public static bool IsNullOrEmpty(RData aData)
		{
			return aData == null || (string.IsNullOrEmpty(aData.m_GUID) && string.IsNullOrEmpty(aData.m_Path));
		}

		public string path { get { return m_Path; } }
		public string name { get { return !string.IsNullOrEmpty(m_Name) ? m_Name : (target != null ? target.name : m_GUID); } }
		public string guid { get { return m_GUID; } }

		public bool IsLoaded { get { return mTarget != null; } }

		public UnityEngine.Object target
		{
			get
			{
				if (mTarget == null && !IsNullOrEmpty(this))
				{
					Type lType = string.IsNullOrEmpty(m_Type) ? typeof(UnityEngine.Object) : (Type.GetType(m_Type) ?? typeof(UnityEngine.Object));
					mTarget = !string.IsNullOrEmpty(m_GUID) ? AssetStandIn.LoadByGuid(m_GUID) : AssetStandIn.Load(m_Path, lType);
					if (mTarget == null) UnityEngine.Debug.LogWarning("RData: asset not found: " + this);
				}
				return mTarget;
			}
		}

		public Coroutine Load()
		{
			return EngineRunner.Instance.StartCoroutine(LoadRoutine());
		}

		private IEnumerator LoadRoutine()
		{
			UnityEngine.Object lTarget = target;
			yield break;
		}

		public void Dispose()
		{
			mTarget = null;
		}

		public override bool Equals(object aOther)
		{
			RData lOther = aOther as RData;
			if (ReferenceEquals(lOther, null)) return false;
			return string.Equals(m_GUID ?? "", lOther.m_GUID ?? "") && string.Equals(m_Path ?? "", lOther.m_Path ?? "");
		}

		public override int GetHashCode() { return (m_GUID ?? "").GetHashCode() ^ (m_Path ?? "").GetHashCode(); }

		public static bool operator ==(RData a, RData b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
		public static bool operator !=(RData a, RData b) { return !(a == b); }

		public override string ToString() { return !string.IsNullOrEmpty(m_GUID) ? m_GUID : m_Path; }
	}

	// Gives an enum member the asset it stands for.
	[AttributeUsage(AttributeTargets.Field)]
	public class ERDataAttribute : Attribute
	{
		public readonly string m_Path;
		public readonly string m_Name;
		public readonly Type m_Type;
		public ERDataAttribute(string aPath, string aName, Type aType) { m_Path = aPath; m_Name = aName; m_Type = aType; }
	}

	public static class ERDataUtil
	{
		public static RData ToRData(Enum aValue)
		{
			FieldInfo lField = aValue.GetType().GetField(aValue.ToString());
			ERDataAttribute lAttr = lField != null ? (ERDataAttribute)Attribute.GetCustomAttribute(lField, typeof(ERDataAttribute)) : null;
			return lAttr != null ? new RData(lAttr.m_Path, lAttr.m_Name, lAttr.m_Type) : null;
		}
	}

	// An asset mapping enum keys to values: m_SerializedT[i] maps to m_SerializedU[i].
	public class EnumMapper<TKey, TValue> : ScriptableObject
	{
		public List<TKey> m_SerializedT = new List<TKey>();
		public List<TValue> m_SerializedU = new List<TValue>();

		public TValue this[TKey aKey]
		{
			get
			{
				int lIndex = m_SerializedT.IndexOf(aKey);
				if (lIndex < 0 || lIndex >= m_SerializedU.Count)
				{
					UnityEngine.Debug.LogWarning(GetType().Name + ": no value for " + aKey);
					return default(TValue);
				}
				return m_SerializedU[lIndex];
			}
		}
	}
}
