/*
 * Tests the video cache and player with the launcher objects built by hand. StartVideoManagers
 * writes a where2go.json naming the asset host, creates the managers and waits until the asset
 * server is known. RunCache then runs ValidateVideoCache to its completion event and counts the
 * files written since it began, which is how a test tells how many videos were downloaded. The
 * tests cover a first download and its reuse, an interrupted download, a server error with retry,
 * a failed write that quits, playback behind a blocking screen, and a touch point whose video pays
 * memory bits and comes back after its wait.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class VideoTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public VideoTests(ServerFixture aServer) { mServer = aServer; }

	/// <summary>The launcher objects the cache needs, the asset host read from the where2go setting as the boot reads it.</summary>
	protected static void StartVideoManagers(string aHost)
	{
		string lConfigs = Path.Combine(Application.persistentDataPath, "Resources", "Configs");
		Directory.CreateDirectory(lConfigs);
		// The JSON is built by concatenation: a host h gives {"host":"h"}.
		File.WriteAllText(Path.Combine(lConfigs, "where2go.json"), "{\"host\":\"" + aHost + "\"}");
		// There is no check for existing copies, so each call adds new ones; Relaunch resets the
		// loop before calling this again.
		foreach (string lName in new[] { "ScreenManager", "Where2GoManager", "VideoCachingManager", "VideoPlaybackManager" })
			UnityEngine.Object.Instantiate(Resources.Load("Launcher/" + lName));
		MonoSingleton<Where2GoManager>.Instance.LoadWhere2GoData();
		Assert.True(RunUntil(() => MonoSingleton<Where2GoManager>.Instance.IsAssetServerGet));
	}

	/// <summary>Runs ValidateVideoCache to its end; returns the video files downloaded (by their write times).</summary>
	protected static int RunCache()
	{
		VideoCachingManager lCache = MonoSingleton<VideoCachingManager>.Instance;
		bool lDone = false;
		lCache.OnVideoCachingCompleted += () => lDone = true;
		// Taken before the coroutine starts, and a file counts if its write time is at or after
		// it. A first run gives 8, a rerun with all files present gives 0, and a rerun after a
		// .tmp marker gives 1.
		DateTime lStart = DateTime.UtcNow;
		lCache.StartCoroutine(lCache.ValidateVideoCache());
		Assert.True(RunUntil(() => lDone));
		// GetFiles lists every file in the folder, any leftover .tmp included, so only the write
		// time decides what counts.
		return Array.FindAll(Directory.GetFiles(lCache.LocalVideoPath), f => File.GetLastWriteTimeUtc(f) >= lStart).Length;
	}

	protected static void Launcher(params string[] aNames)
	{
		foreach (string lName in aNames)
			UnityEngine.Object.Instantiate(Resources.Load("Launcher/" + lName));
	}

	static string ServerVideo(string aName) { return Path.Combine(AppContext.BaseDirectory, "ServerStandIn", "www", "Videos", "16_9", "HD", aName + ".mp4"); }

	[Fact]
	public void CacheDownloadsMissingVideosOnce()
	{
		StartVideoManagers(mServer.Url);
		Assert.Equal(8, RunCache());
		string lCache = MonoSingleton<VideoCachingManager>.Instance.LocalVideoPath;
		// The names are compared after a string sort, which matches the Range order only while
		// every number has one digit.
		Assert.Equal(Enumerable.Range(1, 8).Select(i => "Touchpoint_" + i + ".mp4"), Directory.GetFiles(lCache).Select(Path.GetFileName).OrderBy(f => f));
		Assert.Equal(File.ReadAllBytes(ServerVideo("Touchpoint_1")), File.ReadAllBytes(Path.Combine(lCache, "Touchpoint_1.mp4")));

		Relaunch();
		Assert.Equal(0, RunCache());

		// A .tmp marker left by an interrupted download makes its video count as missing.
		File.WriteAllText(Path.Combine(lCache, "Touchpoint_6.tmp"), "");
		Relaunch();
		Assert.Equal(1, RunCache());
		Assert.False(File.Exists(Path.Combine(lCache, "Touchpoint_6.tmp")));
	}

	void Relaunch()
	{
		PlayerLoopStandIn.Reset();
		// Set again after the reset so that the relaunched cache sees the same folder and its
		// files.
		PlayerLoopStandIn.PersistentDataPath = mPersistentPath;
		StartVideoManagers(mServer.Url);
	}

	[Fact]
	public void CacheDownloadErrorShowsPopupAndRetries()
	{
		Launcher("PopupManagerGame");
		StartVideoManagers(mServer.Url);
		VideoCachingManager lCache = MonoSingleton<VideoCachingManager>.Instance;
		bool lDone = false;
		lCache.OnVideoCachingCompleted += () => lDone = true;
		string lVideo = ServerVideo("Touchpoint_6");
		// With the server's file moved away, that download fails; finally puts the file back even
		// if the wait fails, so the retry and later tests find it.
		File.Move(lVideo, lVideo + ".away");
		try
		{
			lCache.StartCoroutine(lCache.ValidateVideoCache());
			Assert.True(RunUntil(() => MonoSingleton<PopupManagerGame>.Instance.IsPopupActive()));
		}
		finally { File.Move(lVideo + ".away", lVideo); }
		// The popup holds the cache: completion is not raised until OK retries the download, which
		// now finds the file.
		Assert.False(lDone);
		Assert.True(Program.Tap("OK"));
		Assert.True(RunUntil(() => lDone));
		Assert.Equal(File.ReadAllBytes(lVideo), File.ReadAllBytes(Path.Combine(lCache.LocalVideoPath, "Touchpoint_6.mp4")));
	}

	[Fact]
	public void CacheWriteFailureShowsSpacePopupAndQuits()
	{
		Launcher("PopupManagerGame");
		StartVideoManagers(mServer.Url);
		VideoCachingManager lCache = MonoSingleton<VideoCachingManager>.Instance;
		// A folder in the video's place: the streamed data cannot be written.
		Directory.CreateDirectory(Path.Combine(lCache.LocalVideoPath, "Touchpoint_1.mp4"));
		bool lDone = false;
		lCache.OnVideoCachingCompleted += () => lDone = true;
		lCache.StartCoroutine(lCache.ValidateVideoCache());
		Assert.True(RunUntil(() => MonoSingleton<PopupManagerGame>.Instance.IsPopupActive()));
		// The title is compared as a literal, not through localization.
		Assert.Equal("Not enough space", UnityEngine.Object.FindObjectOfType<GenericPopupInfo>().Title.text);
		Assert.True(Program.Tap("OK"));
		Assert.True(RunUntil(() => lDone));
		Assert.True(PlayerLoopStandIn.QuitRequested);
		// Touchpoint_6 is absent, so the failure ends the caching rather than letting it download
		// the rest.
		Assert.False(File.Exists(Path.Combine(lCache.LocalVideoPath, "Touchpoint_6.mp4")));
	}

	[Fact]
	public void PlaybackFromCachePausesGameUntilEnd()
	{
		StartVideoManagers(mServer.Url);
		VideoPlaybackManager lPlayer = MonoSingleton<VideoPlaybackManager>.Instance;
		RData lBlocker = EScreenMap.Value[EScreen.GameBlocker].m_Screen;
		string lCompleted = null, lError = null;
		lPlayer.OnVideoPlaybackCompleted += p => lCompleted = p;
		lPlayer.OnVideoPlaybackError += p => lError = p;
		// A few frames let the managers start before the first call.
		Run(0.1f);

		// Before caching, the call fails at once: it returns false, reports the file path through
		// the error event and plays nothing.
		Assert.False(lPlayer.PlayVideoFromDeviceCache("Touchpoint_1"));
		Assert.EndsWith("Touchpoint_1.mp4", lError);
		Assert.False(lPlayer.IsPlaying);

		RunCache();
		Assert.True(lPlayer.PlayVideoFromDeviceCache("Touchpoint_1"));
		Run(0.2f);
		Assert.True(lPlayer.IsPlaying);
		// While the video plays, the game blocker screen is on the screen stack; it must be gone
		// once the video ends.
		Assert.True(ScreenManager.Instance.ContainsScreen(lBlocker));
		Assert.True(RunUntil(() => lCompleted != null, 5f));
		Assert.Equal("file:///" + MonoSingleton<VideoCachingManager>.Instance.LocalVideoPath + "/Touchpoint_1.mp4", lCompleted);
		Run(0.1f);
		Assert.False(lPlayer.IsPlaying);
		Assert.False(ScreenManager.Instance.ContainsScreen(lBlocker));
	}

	// The zone's spawn manager shows its touch point; the vehicle driven to it asks to watch; Fight plays a video that pays
	// memory bits, hides the touch point and saves it; once the wait the data sets has gone by, it is shown again and saved.
	[Fact]
	public void TouchPointVideoPaysMemoryBitsThenHidesAndSavesIt()
	{
		NavigationTests.Launch(mServer.Url);
		MonoSingleton<LootManager>.Instance.Initialize();
		// The videos must be on the device for Fight to play the touch point's video.
		RunCache();
		ZoneProgressionManager lZones = MonoSingleton<ProgressionManager>.Instance.ZoneProgression;
		TouchPointCube lTouchPoint = WorldMapTests.BuildMap(EZone.Knightonia, null).m_SpawnManager.TouchPointSpawnList[0];
		Assert.True(lTouchPoint.gameObject.activeSelf);
		Wallet lWallet = MonoSingleton<InventoryManager>.Instance.Wallet;
		int lBits = lWallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TouchpointConfirm>());

		WorldMapTests.DriveTo(lTouchPoint.transform.position);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<TouchpointConfirm>() != null, 10f));
		Assert.True(Program.Tap("Fight"));
		Run(0.2f);
		Assert.True(MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying);
		Assert.False(lTouchPoint.gameObject.activeSelf);
		// Index 0 is the built zone, both in this live flag and in the saved zone list checked
		// below.
		Assert.False(lZones.m_ActiveTouchPointZone[0]);
		Assert.True(RunUntil(() => !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying, 5f));
		Run(0.5f);
		// Team level 1 times the loot table's multiplier (10 to 20).
		Assert.InRange(lWallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit) - lBits, 10, 20);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TouchpointConfirm>());
		SaveGameData lSaved = ReadSaveData();
		Assert.False(lSaved.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression[0].m_IsTouchPointReady);
		// The save keeps earned and spent totals; their difference, cast to int, must equal the
		// live balance.
		Assert.Equal(lWallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit), (int)(lSaved.m_InventoryData.m_EarnedMemoryBits - lSaved.m_InventoryData.m_SpentMemoryBits));

		// Just short of its wait the touch point stays hidden; past it, the spawn manager shows it again.
		DeviceClockStandIn.Pass(lZones.DailyTouchPointVideoWaitTime - TimeSpan.FromMinutes(1));
		Run(0.5f);
		Assert.False(lTouchPoint.gameObject.activeSelf);
		DeviceClockStandIn.Pass(TimeSpan.FromMinutes(2));
		Run(0.5f);
		Assert.True(lTouchPoint.gameObject.activeSelf);
		Assert.True(ReadSaveData().m_ProgressionData.m_ZoneProgression.m_AllZoneProgression[0].m_IsTouchPointReady);
	}

	/// <summary>The save as the game wrote it.</summary>
	static SaveGameData ReadSaveData()
	{
		// The Read callback must have run before the bytes are wrapped, and the reader is disposed
		// as the method returns from inside the using.
		byte[] lBytes = null;
		new LocalStorage().Read((aResult, aBytes) => lBytes = aBytes);
		using (BinaryReader lReader = new BinaryReader(new MemoryStream(lBytes)))
			return new SaveGameSerializer().ReadSaveData(lReader);
	}
}
