// Stand-in for the maker's tools library (FrimaTools): read-only dictionary, platform implementation interfaces.
using System;
using System.Collections;
using System.Collections.Generic;

namespace FrimaTools
{
	// Marks the class the ManagerLauncher creates for the engine interfaces it implements.
	[AttributeUsage(AttributeTargets.Class)]
	public class ImplementationAttribute : Attribute { }

	public interface ICloudBackup
	{
		void SetNoBackupFlag(string aPath);
		void ResetNoBackupFlag(string aPath);
	}

	public interface IStorageCheck
	{
		long GetFreeSpace();
		bool HasFreeSpace(int aRequiredSize);
	}

	public class ReadOnlyDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly IDictionary<TKey, TValue> mDictionary;

		public ReadOnlyDictionary(IDictionary<TKey, TValue> aDictionary) { mDictionary = aDictionary; }

		public TValue this[TKey aKey] { get { return mDictionary[aKey]; } }
		public int Count { get { return mDictionary.Count; } }
		public ICollection<TKey> Keys { get { return mDictionary.Keys; } }
		public ICollection<TValue> Values { get { return mDictionary.Values; } }
		public bool ContainsKey(TKey aKey) { return mDictionary.ContainsKey(aKey); }
		public bool TryGetValue(TKey aKey, out TValue aValue) { return mDictionary.TryGetValue(aKey, out aValue); }
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() { return mDictionary.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
