/*
 * Checks save persistence by booting the game on this test's persistent folder against the shared
 * server fixture and decoding the device file with the game's own serializer. One test signs in,
 * compares the local save with the server's copy and restarts on the same folder. The other plants
 * an unreadable file and expects the load-error popup, then a fresh save.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public SaveTests(ServerFixture aServer) { mServer = aServer; }

	/// <summary>The whole start, with the design bundles opened from the build output.</summary>
	void Boot()
	{
		OpenBundles("DesignBalancing/DailyBonus", "DesignBalancing/Item", "DesignBalancing/Loot", "DesignBalancing/Mission", "DesignBalancing/Progression",
			"DesignBalancing/RandomBattle", "DesignBalancing/Zone", "Power/Design/Data");
		Program.Boot(mPersistentPath, mServer.Url);
	}

	string SavePath { get { return Path.Combine(mPersistentPath, "SaveGame.bin"); } }

	/// <summary>The save on the device, read back as the game reads it (throws if unreadable).</summary>
	static byte[] ReadLocalSave(out SaveGameData aData)
	{
		// The bytes are wrapped right after Read returns, so its callback must have run by then;
		// if it has not, lBytes stays null and new MemoryStream throws ArgumentNullException.
		byte[] lBytes = null;
		new LocalStorage().Read((aResult, aBytes) => lBytes = aBytes);
		using (BinaryReader lReader = new BinaryReader(new MemoryStream(lBytes)))
		{
			aData = new SaveGameSerializer().ReadSaveData(lReader);
		}
		return lBytes;
	}

	[Fact]
	public void SignedInProgressSurvivesRestartAndReachesServer()
	{
		Boot();
		// The first save file appearing is the sign that the boot has finished far enough to sign
		// in.
		Assert.True(RunUntil(() => File.Exists(SavePath), 60f));
		LegoIdManager lLegoId = MonoSingleton<LegoIdManager>.Instance;
		LEGOSDKFacade.Instance.StandInSignIn("Ann");
		Assert.True(RunUntil(() => lLegoId.Token != string.Empty, 10f));

		MonoSingleton<ProgressionManager>.Instance.CompleteMission(7, 3);
		MonoSingleton<OptionsManager>.Instance.SaveSettings();
		SaveGameData lSaved;
		byte[] lLocal = ReadLocalSave(out lSaved);
		Assert.Contains(7, lSaved.m_ProgressionData.m_CompletedMissionIdList);

		HttpClient lClient = new HttpClient();
		lClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + lLegoId.Token);
		string lCloud = null;
		// Polls the server: a failed request maps to an empty string so the loop retries, and only
		// a reply holding statusCode 0 ends it.
		Assert.True(RunUntil(() => (lCloud = lClient.GetStringAsync(mServer.Url + "/api/save").ContinueWith(t => t.IsFaulted ? "" : t.Result).Result).Contains("\"statusCode\":0"), 10f));
		// The server keeps the save as base64 in its data field, and it must equal the local file
		// byte for byte.
		Assert.Equal(lLocal, Convert.FromBase64String(JsonDocument.Parse(lCloud).RootElement.GetProperty("data").GetString()));

		NewWorld();
		Boot();
		Assert.True(RunUntil(() => MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(7), 60f));
		Assert.Equal(3, MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder);
		// The second boot on the same folder counts as session 2.
		Assert.Equal(2, MonoSingleton<AnalyticsManager>.Instance.GameSessionNumber);
	}

	[Fact]
	public void CorruptedSaveShowsPopupThenFreshSave()
	{
		File.WriteAllBytes(SavePath, new byte[] { 1, 2, 3 });	// unreadable file header
		Boot();
		string lDesc = I2.Loc.LocalizationManager.GetTermTranslation("LoadGameErrorPopup/Desc");
		Assert.True(RunUntil(() => SignInTests.ShownPopupText() == lDesc, 60f));

		Assert.True(Program.Tap("OK"));
		// Closing the popup lets the game write a new save, which is read back below.
		Run(0.5f);
		SaveGameData lData;
		ReadLocalSave(out lData);
		Assert.Empty(lData.m_ProgressionData.m_CompletedMissionIdList);
	}
}
