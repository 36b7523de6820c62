// Stand-in for the maker's engine library (FrimaEngine): pools of instantiated prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	public interface IPoolOption
	{
		Type PoolType { get; }
		bool CanGrow { get; }
		int MaxSize { get; }
		Transform Parent { get; }
	}

	public class BasicPoolOption : IPoolOption
	{
		public Type PoolType { get; private set; }
		public bool CanGrow { get; private set; }
		public int MaxSize { get; private set; }
		public Transform Parent { get; private set; }

		public BasicPoolOption(Type aPoolType, bool aCanGrow, int aMaxSize, Transform aParent)
		{
			PoolType = aPoolType; CanGrow = aCanGrow; MaxSize = aMaxSize; Parent = aParent;
		}
	}

	// The instances of one prefab: free ones wait inactive, used ones are out.
	public class BasicPool
	{
		public readonly RData m_RData;
		public readonly IPoolOption m_Option;
		public int m_Quantity;
		private readonly Transform mRoot;
		private readonly Stack<GameObject> mFree = new Stack<GameObject>();
		private readonly List<GameObject> mUsed = new List<GameObject>();

		public BasicPool(RData aRData, int aQuantity, IPoolOption aOption, Transform aRoot)
		{
			m_RData = aRData; m_Quantity = aQuantity; m_Option = aOption;
			mRoot = aOption != null && aOption.Parent != null ? aOption.Parent : aRoot;
		}

		public bool IsFilled { get; private set; }

		public void Fill()
		{
			while (mFree.Count + mUsed.Count < m_Quantity)
			{
				GameObject lGO = Create();
				if (lGO == null) break;
				Enter(lGO);
			}
			IsFilled = true;
		}

		private GameObject Create()
		{
			GameObject lPrefab = m_RData.target as GameObject;
			if (lPrefab == null)
			{
				UnityEngine.Debug.LogError("Pool: prefab not found: " + m_RData);
				return null;
			}
			GameObject lGO = (GameObject)UnityEngine.Object.Instantiate(lPrefab);
			lGO.name = lPrefab.name;
			return lGO;
		}

		private void Enter(GameObject aGO)
		{
			aGO.SetActive(false);
			aGO.transform.SetParent(mRoot, false);
			mFree.Push(aGO);
			foreach (IPoolableObject lPoolable in Poolables(aGO)) lPoolable.OnEnterPool();
		}

		private static List<IPoolableObject> Poolables(GameObject aGO)
		{
			List<IPoolableObject> lList = new List<IPoolableObject>();
			foreach (MonoBehaviour lBehaviour in aGO.GetComponentsInChildren<MonoBehaviour>(true))
				if (lBehaviour is IPoolableObject) lList.Add((IPoolableObject)lBehaviour);
			return lList;
		}

		public bool Owns(GameObject aGO) { return mUsed.Contains(aGO); }

		public GameObject GetInstance()
		{
			GameObject lGO = null;
			while (lGO == null && mFree.Count > 0) lGO = mFree.Pop();
			if (lGO == null && (m_Option == null || m_Option.CanGrow || mUsed.Count < m_Quantity)) lGO = Create();
			if (lGO == null) return null;
			mUsed.Add(lGO);
			lGO.transform.SetParent(null, false);
			lGO.SetActive(true);
			foreach (IPoolableObject lPoolable in Poolables(lGO)) lPoolable.OnExitPool();
			return lGO;
		}

		public void Release(GameObject aGO)
		{
			mUsed.Remove(aGO);
			int lMax = m_Option != null && m_Option.MaxSize > 0 ? Math.Max(m_Option.MaxSize, m_Quantity) : int.MaxValue;
			if (mFree.Count >= lMax) UnityEngine.Object.Destroy(aGO);
			else Enter(aGO);
		}

		public void RetreiveAll()
		{
			mUsed.RemoveAll(g => g == null);
			foreach (GameObject lGO in mUsed.ToArray()) Release(lGO);
		}

		public void Clear()
		{
			foreach (GameObject lGO in mUsed) if (lGO != null) UnityEngine.Object.Destroy(lGO);
			foreach (GameObject lGO in mFree) if (lGO != null) UnityEngine.Object.Destroy(lGO);
			mUsed.Clear();
			mFree.Clear();
			m_RData.Dispose();
		}
	}

	public class PoolGroup
	{
		public readonly string m_Name;
		private readonly PoolManager mManager;
		private readonly Transform mRoot;
		private readonly List<BasicPool> mPools = new List<BasicPool>();

		public PoolGroup(string aName, PoolManager aManager, Transform aRoot) { m_Name = aName; mManager = aManager; mRoot = aRoot; }

		public bool IsLoaded { get { return mPools.TrueForAll(p => p.IsFilled); } }

		private BasicPool Find(RData aRData) { return mPools.Find(p => p.m_RData == aRData); }

		public void AddPool(RData aRData, int aQuantity, IPoolOption aOption)
		{
			if (RData.IsNullOrEmpty(aRData)) return;
			BasicPool lPool = Find(aRData);
			if (lPool == null) mPools.Add(new BasicPool(aRData, aQuantity, aOption, mRoot));
			else lPool.m_Quantity = Math.Max(lPool.m_Quantity, aQuantity);
		}

		public Coroutine Load(Action<PoolGroup> aOnLoaded = null)
		{
			return PoolManager.Instance.StartCoroutine(LoadRoutine(aOnLoaded));
		}

		private IEnumerator LoadRoutine(Action<PoolGroup> aOnLoaded)
		{
			foreach (BasicPool lPool in mPools.ToArray())
			{
				if (lPool.IsFilled) continue;
				yield return lPool.m_RData.Load();
				lPool.Fill();
			}
			if (aOnLoaded != null) aOnLoaded(this);
		}

		// A group hands out and takes back any prefab that its manager pools, whichever group loaded it.
		public GameObject GetInstance(RData aRData)
		{
			BasicPool lPool = Find(aRData) ?? mManager.FindPool(g => g.Find(aRData));
			if (lPool == null)
			{
				UnityEngine.Debug.LogWarning("PoolGroup " + m_Name + ": no pool for " + aRData);
				return null;
			}
			return lPool.GetInstance();
		}

		public void ReleaseInstance(GameObject aGO)
		{
			if (aGO == null) return;
			BasicPool lPool = mManager.FindPool(g => g.mPools.Find(p => p.Owns(aGO)));
			if (lPool != null) lPool.Release(aGO);
			else UnityEngine.Object.Destroy(aGO);
		}

		public void RetreiveAllInstances(RData aRData)
		{
			BasicPool lPool = Find(aRData);
			if (lPool != null) lPool.RetreiveAll();
		}

		public void RemovePool(RData aRData)
		{
			BasicPool lPool = Find(aRData);
			if (lPool == null) return;
			lPool.Clear();
			mPools.Remove(lPool);
		}

		public void RemoveAllPools()
		{
			foreach (BasicPool lPool in mPools) lPool.Clear();
			mPools.Clear();
		}
	}

	public class PoolManager : MonoSingleton<PoolManager>
	{
		private readonly Dictionary<string, PoolGroup> mGroups = new Dictionary<string, PoolGroup>();

		public PoolGroup GetPoolGroup(string aName)
		{
			PoolGroup lGroup;
			if (!mGroups.TryGetValue(aName, out lGroup))
			{
				GameObject lRoot = new GameObject("PoolGroup_" + aName);
				lRoot.transform.SetParent(transform, false);
				mGroups[aName] = lGroup = new PoolGroup(aName, this, lRoot.transform);
			}
			return lGroup;
		}

		// The first pool that aFind picks in the manager's groups, or null.
		internal BasicPool FindPool(Func<PoolGroup, BasicPool> aFind)
		{
			foreach (PoolGroup lGroup in mGroups.Values)
			{
				BasicPool lPool = aFind(lGroup);
				if (lPool != null) return lPool;
			}
			return null;
		}
	}
}
