// Stand-in for the maker's engine library (FrimaEngine): virtual scroll lists (only the items in view are instantiated).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	public static class VirtualScrollListEnum
	{
		public enum EScrollTo { Begin, End }
	}

	public interface IVirtualScrollItemMetaData
	{
		object Data { get; }
		VirtualScrollItem Target { get; }
	}

	public interface IDragBehaviour { bool Enabled { get; set; } }

	public interface IScrollBehaviour
	{
		void ScrollTo(VirtualScrollListEnum.EScrollTo aWhere);
		void ScrollToPercent(float aPercent);
	}

	public class VirtualScrollEntry : IVirtualScrollItemMetaData
	{
		public readonly RData m_RData;
		public object Data { get; private set; }
		public VirtualScrollItem Target { get; internal set; }

		public VirtualScrollEntry(RData aRData, object aData) { m_RData = aRData; Data = aData; }
	}

	public class VirtualScrollListConfig : MonoBehaviour
	{
		public int MaxDisplayCount = 6;
	}

	// A recycled view of one entry: UnPool binds it to an entry, Pool frees it.
	public class VirtualScrollItem : MonoBehaviour
	{
		public IVirtualScrollItemMetaData MetaData { get; private set; }

		public virtual void Pool()
		{
			MetaData = null;
			gameObject.SetActive(false);
		}

		public virtual void UnPool(IVirtualScrollItemMetaData aMetaData)
		{
			MetaData = aMetaData;
			gameObject.SetActive(true);
		}
	}

	public class VirtualScrollList : MonoBehaviour, IDragBehaviour, IScrollBehaviour
	{
		private readonly List<VirtualScrollEntry> mEntries = new List<VirtualScrollEntry>();
		private readonly List<VirtualScrollItem> mFree = new List<VirtualScrollItem>();
		private int mFirst;

		public bool Enabled { get; set; } = true;
		public int Count { get { return mEntries.Count; } }

		private int MaxDisplayCount
		{
			get
			{
				VirtualScrollListConfig lConfig = GetComponent<VirtualScrollListConfig>();
				return lConfig != null ? lConfig.MaxDisplayCount : int.MaxValue;
			}
		}

		public T GetListComponent<T>() where T : class
		{
			foreach (MonoBehaviour lBehaviour in GetComponents<MonoBehaviour>()) if (lBehaviour is T) return lBehaviour as T;
			return null;
		}

		public IVirtualScrollItemMetaData GetItemAt(int aIndex) { return mEntries[aIndex]; }

		public void AddItem(VirtualScrollEntry aEntry)
		{
			mEntries.Add(aEntry);
			Refresh();
		}

		public void RemoveItemAt(int aIndex)
		{
			VirtualScrollEntry lEntry = mEntries[aIndex];
			Release(lEntry);
			mEntries.RemoveAt(aIndex);
			Refresh();
		}

		public void ScrollTo(VirtualScrollListEnum.EScrollTo aWhere)
		{
			mFirst = aWhere == VirtualScrollListEnum.EScrollTo.Begin ? 0 : int.MaxValue;
			Refresh();
		}

		public void ScrollToPercent(float aPercent)
		{
			mFirst = Mathf.RoundToInt(Mathf.Clamp01(aPercent) * Mathf.Max(0, Count - MaxDisplayCount));
			Refresh();
		}

		private void Release(VirtualScrollEntry aEntry)
		{
			if (aEntry.Target == null) return;
			aEntry.Target.Pool();
			mFree.Add(aEntry.Target);
			aEntry.Target = null;
		}

		// Binds an item to each entry in view and frees the others.
		private void Refresh()
		{
			int lMax = MaxDisplayCount;
			mFirst = Mathf.Clamp(mFirst, 0, Mathf.Max(0, Count - lMax));
			for (int i = 0; i < mEntries.Count; i++)
				if (i < mFirst || i - mFirst >= lMax) Release(mEntries[i]);
			for (int i = mFirst; i < mEntries.Count && i - mFirst < lMax; i++)
			{
				VirtualScrollEntry lEntry = mEntries[i];
				if (lEntry.Target != null) continue;
				mFree.RemoveAll(f => f == null);
				VirtualScrollItem lItem = mFree.Count > 0 ? mFree[0] : null;
				if (lItem != null) mFree.RemoveAt(0);
				else
				{
					GameObject lPrefab = lEntry.m_RData != null ? lEntry.m_RData.target as GameObject : null;
					if (lPrefab == null) continue;
					GameObject lGO = (GameObject)Instantiate(lPrefab);
					lGO.transform.SetParent(transform, false);
					lItem = lGO.GetComponent<VirtualScrollItem>();
					if (lItem == null) continue;
				}
				lItem.transform.SetSiblingIndex(i - mFirst);
				lEntry.Target = lItem;
				lItem.UnPool(lEntry);
			}
		}
	}
}
