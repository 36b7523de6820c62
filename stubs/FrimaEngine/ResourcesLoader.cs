// Stand-in for the maker's engine library (FrimaEngine): asset bundle download and versioning (a bundle = a folder of asset files).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using FrimaTools;

namespace FrimaEngine
{
	public class AssetBundleSettings : ScriptableObject
	{
		public string m_AssetsBundleRoot;
		public string m_AssetsBundleName;
		public List<string> m_IncludedAssetbundles = new List<string>();
	}

	// The bundle index (JSON, at <m_AssetsBundleRoot><m_AssetsBundleName>): a version and the bundles with their files.
	public class AssetBundleIndex
	{
		public int Version { get; set; }
		public List<AssetBundleEntry> Bundles { get; set; } = new List<AssetBundleEntry>();
		public AssetBundleEntry Find(string aName) { return Bundles.Find(b => b.Name == aName); }
	}

	public class AssetBundleEntry
	{
		public string Name { get; set; }
		public int Version { get; set; }
		public long Size { get; set; }
		public List<string> Files { get; set; } = new List<string>();
	}

	public class ResourcesLoader : MonoSingleton<ResourcesLoader>
	{
		public enum AssetBundleError
		{
			DownloadFailed,
			InvalidIndex,
			NotEnoughSpace,
			WriteFailed,
		}

		public const string LOCAL_FOLDER = "AssetBundles";
		public const string LOCAL_INDEX = "AssetsBundleIndex.json";
		public const string BUNDLE_MANIFEST = "bundle.json";

		public static event Action<AssetBundleError, string, string> OnAssetBundleError;
		public static event Action OnCheckForUpdatesDone;

		private AssetBundleIndex mLocal;
		private AssetBundleIndex mRemote;
		private string mRemoteRoot;
		private readonly List<AssetBundleEntry> mToUpdate = new List<AssetBundleEntry>();
		private readonly HashSet<string> mOpen = new HashSet<string>();

		public int AssetBundleVersion { get { return mLocal != null ? mLocal.Version : 0; } }
		public long UpdateSize { get; private set; }
		public float DownloadProgress { get; private set; }

		public static string LocalRoot { get { return Path.Combine(Application.persistentDataPath, LOCAL_FOLDER); } }
		public static string BundleFolder(string aName) { return Path.Combine(LocalRoot, aName); }

		private static void Error(AssetBundleError aError, string aFile, string aMessage)
		{
			UnityEngine.Debug.LogWarning("ResourcesLoader: " + aError + " " + aFile + " " + aMessage);
			if (OnAssetBundleError != null) OnAssetBundleError(aError, aFile, aMessage);
		}

		// Reads the local copy's index (version 0 when nothing is installed).
		public void LoadConfig()
		{
			string lPath = Path.Combine(LocalRoot, LOCAL_INDEX);
			mLocal = null;
			try { if (File.Exists(lPath)) mLocal = JsonSerializer.Deserialize<AssetBundleIndex>(File.ReadAllText(lPath)); }
			catch (Exception e) { UnityEngine.Debug.LogWarning("ResourcesLoader: bad local index: " + e.Message); }
			if (mLocal == null) mLocal = new AssetBundleIndex();
		}

		// Fetches the host's bundle index.
		public Coroutine UpdateRData(AssetBundleSettings aSettings)
		{
			return StartCoroutine(FetchIndex(aSettings));
		}

		private IEnumerator FetchIndex(AssetBundleSettings aSettings)
		{
			if (mLocal == null) LoadConfig();
			mRemote = null;
			mRemoteRoot = aSettings.m_AssetsBundleRoot;
			string lUrl = mRemoteRoot + aSettings.m_AssetsBundleName;
			WWW lRequest = new WWW(lUrl);
			yield return lRequest;
			if (!string.IsNullOrEmpty(lRequest.error)) { Error(AssetBundleError.DownloadFailed, lUrl, lRequest.error); yield break; }
			try { mRemote = JsonSerializer.Deserialize<AssetBundleIndex>(lRequest.text); }
			catch (Exception e) { Error(AssetBundleError.InvalidIndex, lUrl, e.Message); }
		}

		// Lists the bundles (matching m_IncludedAssetbundles, if any) whose version differs from the local copy.
		public Coroutine CheckForUpdates(AssetBundleSettings aSettings)
		{
			return StartCoroutine(Check(aSettings));
		}

		private IEnumerator Check(AssetBundleSettings aSettings)
		{
			if (mRemote == null) yield return UpdateRData(aSettings);
			mToUpdate.Clear();
			UpdateSize = 0;
			if (mRemote != null)
			{
				foreach (AssetBundleEntry lBundle in mRemote.Bundles)
				{
					if (aSettings.m_IncludedAssetbundles != null && aSettings.m_IncludedAssetbundles.Count > 0
						&& !aSettings.m_IncludedAssetbundles.Exists(r => !string.IsNullOrEmpty(r) && Regex.IsMatch(lBundle.Name, r))) continue;
					AssetBundleEntry lLocal = mLocal.Find(lBundle.Name);
					if (lLocal != null && lLocal.Version >= lBundle.Version && Directory.Exists(BundleFolder(lBundle.Name))) continue;
					mToUpdate.Add(lBundle);
					UpdateSize += lBundle.Size;
				}
			}
			if (OnCheckForUpdatesDone != null) OnCheckForUpdatesDone();
		}

		// Downloads the listed bundles into the local copy, then takes the host's version.
		public Coroutine UpdateAllBundle()
		{
			return StartCoroutine(Download());
		}

		private IEnumerator Download()
		{
			if (mRemote == null) yield break;
			if (!HasFreeSpace(UpdateSize)) { Error(AssetBundleError.NotEnoughSpace, LocalRoot, UpdateSize + " bytes needed"); yield break; }
			int lTotal = 0, lDone = 0;
			foreach (AssetBundleEntry lBundle in mToUpdate) lTotal += lBundle.Files.Count;
			DownloadProgress = 0f;
			bool lFailed = false;
			foreach (AssetBundleEntry lBundle in mToUpdate.ToArray())
			{
				bool lBundleFailed = false;
				foreach (string lFile in lBundle.Files)
				{
					string lUrl = mRemoteRoot + lBundle.Name + "/" + lFile;
					WWW lRequest = new WWW(lUrl);
					yield return lRequest;
					if (!string.IsNullOrEmpty(lRequest.error)) { Error(AssetBundleError.DownloadFailed, lUrl, lRequest.error); lBundleFailed = true; break; }
					try
					{
						string lPath = Path.Combine(BundleFolder(lBundle.Name), lFile);
						Directory.CreateDirectory(Path.GetDirectoryName(lPath));
						File.WriteAllBytes(lPath, lRequest.bytes);
					}
					catch (Exception e) { Error(AssetBundleError.WriteFailed, lFile, e.Message); lBundleFailed = true; break; }
					DownloadProgress = lTotal > 0 ? (float)++lDone / lTotal : 1f;
				}
				if (lBundleFailed) { lFailed = true; continue; }
				Directory.CreateDirectory(BundleFolder(lBundle.Name));
				File.WriteAllText(Path.Combine(BundleFolder(lBundle.Name), BUNDLE_MANIFEST), JsonSerializer.Serialize(lBundle));
				mLocal.Bundles.RemoveAll(b => b.Name == lBundle.Name);
				mLocal.Bundles.Add(lBundle);
				mToUpdate.Remove(lBundle);
			}
			if (!lFailed) mLocal.Version = mRemote.Version;
			SaveLocal();
			DownloadProgress = 1f;
		}

		private void SaveLocal()
		{
			Directory.CreateDirectory(LocalRoot);
			File.WriteAllText(Path.Combine(LocalRoot, LOCAL_INDEX), JsonSerializer.Serialize(mLocal));
		}

		private static bool HasFreeSpace(long aSize)
		{
			try
			{
				IStorageCheck lCheck = ManagerLauncher.GetImplementation<IStorageCheck>();
				if (lCheck != null) return lCheck.GetFreeSpace() > aSize;
			}
			catch (Exception e) { UnityEngine.Debug.LogWarning("ResourcesLoader: storage check failed: " + e.Message); }
			try { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath))).AvailableFreeSpace > aSize; }
			catch (Exception) { return true; }
		}

		public bool IsBundleAvailable(string aName)
		{
			if (mLocal == null) LoadConfig();
			return mLocal.Find(aName) != null && File.Exists(Path.Combine(BundleFolder(aName), BUNDLE_MANIFEST));
		}

		// Opens a local bundle: the request reads its manifest (the bundle's entry of the index).
		public WWW OpenBundle(string aName)
		{
			mOpen.Add(aName);
			AssetStandIn.AddBundleRoot(BundleFolder(aName));
			return new WWW(new Uri(Path.GetFullPath(Path.Combine(BundleFolder(aName), BUNDLE_MANIFEST))).AbsoluteUri);
		}


		public void CloseBundle(string aName)
		{
			mOpen.Remove(aName);
			AssetStandIn.RemoveBundleRoot(BundleFolder(aName));
		}
	}
}
