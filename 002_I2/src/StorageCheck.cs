/*
 * Reports free storage at the app's persistent data path by querying the Android StatFs class
 * through the Java bridge.
 */
using FrimaTools;
using System;
using UnityEngine;

[Implementation]
public class StorageCheck : IStorageCheck
{
	#region IStorageCheck implementation

	public long GetFreeSpace()
	{
		return GetFreeSpaceAndroid();
	}

	public bool HasFreeSpace(int aRequiredSize)
	{
		long freeSpace = GetFreeSpace();
		// Strict comparison: free space exactly equal to the required size counts as not enough.
		bool result = freeSpace > aRequiredSize;
		return result;
	}

	#endregion

	#region Private methods

	private long GetFreeSpaceAndroid()
	{
		long freeSpace = 0;

		using (AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath))
		{
			try // API 18
			{
				freeSpace = (long)stat.Call<long>("getAvailableBytes");
			}
			catch (Exception)
			{
				// Fallback multiplies block count by block size as long values, since for example
				// 1,000,000 blocks of 4096 bytes is 4,096,000,000, beyond int range.
				freeSpace = (long)stat.Call<int>("getAvailableBlocks") * (long)stat.Call<int>("getBlockSize");
			}
		}

		return freeSpace;

	}

	#endregion
}
