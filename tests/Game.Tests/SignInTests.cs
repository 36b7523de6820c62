/*
 * Drives the identity sign-in: StartLegoId creates the launcher objects once and points both
 * servers at one base URL, and InitializeLegoId runs frames until the config is ready or a popup
 * blocks it. ShownPopupText is the popup probe the other test classes use too. The tests sign in
 * and out, and check the version gate applied from a cached or bundled config when the server does
 * not answer.
 */
using System;
using System.Linq;
using FrimaEngine;
using TMPro;
using UnityEngine;
using Xunit;

public class SignInTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public SignInTests(ServerFixture aServer) { mServer = aServer; }

	/// <summary>The launcher objects of the sign-in, with the identity and game servers set as the app config sets them.</summary>
	internal static LegoIdManager StartLegoId(string aServerUrl)
	{
		foreach (string lName in new[] { "ScreenManager", "PopupManagerGame", "LegoIdManager" })
		{
			// Instantiated copies are named with a (Clone) suffix, so a second call finds them and
			// adds no duplicates.
			if (GameObject.Find(lName + "(Clone)") == null) UnityEngine.Object.Instantiate(Resources.Load("Launcher/" + lName));
		}
		// A base URL u gives u/api for the game server and u/id for the identity server.
		MonoSingleton<Where2GoManager>.Instance.UpdateGameServerAndLegoIdServerUrlFromConfig(new ApplicationManager.Configuration { m_GameServerURL = aServerUrl + "/api", m_LegoIdServerURL = aServerUrl + "/id" });
		return MonoSingleton<LegoIdManager>.Instance;
	}

	internal static bool InitializeLegoId(LegoIdManager aLegoId)
	{
		bool lReady = false;
		// Subscribed before Initialize so that a ready event raised during that call is not
		// missed; the wait's own result is ignored, and lReady alone is returned.
		aLegoId.OnAppConfigurationReady += () => lReady = true;
		aLegoId.Initialize();
		RunUntil(() => lReady || ShownPopupText() != null, 10f);
		return lReady;
	}

	internal static string ShownPopupText()
	{
		GenericPopupInfo lPopup = UnityEngine.Object.FindObjectsOfType<GenericPopupInfo>().FirstOrDefault();
		// Only the first popup found is read; null means none is shown.
		return lPopup == null ? null : lPopup.Description.text;
	}

	[Fact]
	public void SignInGivesTokenAndUserWidgetThenLogOut()
	{
		LegoIdManager lLegoId = StartLegoId(mServer.Url);
		Assert.True(InitializeLegoId(lLegoId));
		Assert.Contains("\"experience\": \"local\"", PlayerPrefs.GetString("LegoIDConfig"));
		Assert.False(lLegoId.IsLoggedIn);

		LEGOSDKFacade.Instance.StandInSignIn("Ann");
		// Both conditions are awaited, since logged in alone does not mean the token has arrived.
		Assert.True(RunUntil(() => lLegoId.IsLoggedIn && lLegoId.Token != string.Empty, 10f));
		lLegoId.ManageLegoIDScreen();
		Run(0.2f);
		Assert.Equal("Ann", UnityEngine.Object.FindObjectOfType<LegoIdScreen>().m_UserName.text);

		lLegoId.LogOut();
		Assert.True(RunUntil(() => !lLegoId.IsLoggedIn, 5f));
		Assert.Equal(string.Empty, lLegoId.Token);
	}

	[Theory]
	[InlineData("1", "0.0.0", "The game is not available at the moment.")]
	[InlineData("0", "99.0.0", "Please update the game to keep playing.")]
	[InlineData(null, null, null)]
	public void ConfigFromCacheOrBundleAppliesVersionGate(string aKillSwitch, string aMinimumVersion, string aExpectedPopup)
	{
		if (aKillSwitch != null)
		{
			// Only the exact text is replaced: with (1, 0.0.0) the kill switch is on, and with (0,
			// 99.0.0) the app falls below the minimum version. The null row writes no cache, so
			// the bundled config applies.
			string lCached = Resources.Load<TextAsset>("Configs/OfflineLegoIdConfig").text.Replace("\"killswitch\": \"0\"", "\"killswitch\": \"" + aKillSwitch + "\"").Replace("\"minimumversion\": \"0.0.0\"", "\"minimumversion\": \"" + aMinimumVersion + "\"");
			PlayerPrefs.SetString("LegoIDConfig", lCached);
		}
		// The identity server does not answer: the cache, else the bundled config, is used.
		LegoIdManager lLegoId = StartLegoId("http://127.0.0.1:9");
		bool lReady = InitializeLegoId(lLegoId);

		// Ready must be true exactly when no popup is expected.
		Assert.Equal(aExpectedPopup == null, lReady);
		Assert.Equal(aExpectedPopup, ShownPopupText());
	}
}
