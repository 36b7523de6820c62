using System;
using System.IO;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HubTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public HubTests(ServerFixture aServer) { mServer = aServer; }

	/// <summary>The main menu after the boot's route to the feeds: where2go setting, app config, then the sign-in config that names them.</summary>
	void LoadConfigs()
	{
		NavigationTests.OpenMainMenu(mServer.Url);
		bool lLoaded = false;
		MonoSingleton<ApplicationManager>.Instance.OnAppConfigLoaded += () => lLoaded = true;
		MonoSingleton<ApplicationManager>.Instance.LoadAppConfig();
		Assert.True(RunUntil(() => lLoaded));
		MonoSingleton<LegoIdManager>.Instance.Initialize();
		Assert.True(RunUntil(() => MonoSingleton<LegoIdManager>.Instance.Config.customValues.newsfeedendpoint != null));
	}

	[Theory]
	[InlineData(EQualitySettings.High, 4)]
	[InlineData(EQualitySettings.Low, 3)]
	public void NewsHubListsServedItems(EQualitySettings aQuality, int aShown)
	{
		LoadConfigs();
		MonoSingleton<QualityManagerNex>.Instance.SetQuality(aQuality);
		NavigationTests.Tap("News");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<HubItem>().Length > 0));
		HubItem[] lItems = UnityEngine.Object.FindObjectOfType<HubNewsScreen>().m_NewsContainer.GetComponentsInChildren<HubItem>();
		Assert.Equal(aShown, lItems.Length);
		Assert.Equal("New powers", lItems[0].m_TextTitle.text);
		Assert.Equal("Scan a shield to unlock a new power.", lItems[0].m_TextDescription.text);
		Assert.True(RunUntil(() => lItems[0].m_Image.texture.width == 1));
		Assert.Equal("Share a power", lItems[2].m_TextTitle.text);
		Assert.False(UnityEngine.Object.FindObjectOfType<HubNewsScreen>().m_MessageBox.activeSelf);
	}

	/// <summary>The Videos screen's item of that title, once the feed has filled the screen.</summary>
	HubItem ShownVideo(string aTitle)
	{
		LoadConfigs();
		NavigationTests.Tap("Videos");
		HubItem lItem = null;
		Assert.True(RunUntil(() => (lItem = Array.Find(UnityEngine.Object.FindObjectsOfType<HubItem>(), i => i.m_TextTitle.text == aTitle)) != null));
		return lItem;
	}

	/// <summary>Taps the item's video while its adaptive stream is missing on the server, until aDone.</summary>
	static void PlayWithStreamMissing(HubItem aItem, string aStream, Func<bool> aDone)
	{
		string lStream = Path.Combine(AppContext.BaseDirectory, "ServerStandIn", "www", "hub", "video", aStream);
		File.Move(lStream, lStream + ".away");
		try
		{
			Assert.True(aItem.m_VideoButton.GetComponent<Button>().Press());
			Assert.True(RunUntil(aDone, 10f));
		}
		finally { File.Move(lStream + ".away", lStream); }
	}

	// An item's video whose adaptive stream is missing on the server plays its plain URL instead.
	[Fact]
	public void HubVideoFallsBackToItsPlainUrlWhenItsStreamIsMissing()
	{
		HubItem lItem = ShownVideo("Trailer");
		string lPlayed = null;
		MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted += p => lPlayed = p;
		PlayWithStreamMissing(lItem, "trailer.m3u8", () => lPlayed != null);
		Assert.Equal(mServer.Url + "/hub/video/trailer.mp4", lPlayed);
		Assert.False(MonoSingleton<PopupManagerGame>.Instance.IsPopupActive());
	}

	// With no plain URL to fall back on, the error popup names the failed stream under the playback error's terms.
	[Fact]
	public void HubVideoWithNoFallbackShowsThePlaybackErrorWhenItsStreamIsMissing()
	{
		GenericPopupInfo lPopup = null;
		PlayWithStreamMissing(ShownVideo("Teaser"), "teaser.m3u8", () => (lPopup = UnityEngine.Object.FindObjectOfType<GenericPopupInfo>()) != null);
		Assert.Equal("Video error", lPopup.Title.text);
		Assert.Equal("The video could not be played. (Error 4)\n" + mServer.Url + "/hub/video/teaser.m3u8", lPopup.Description.text);
	}

	[Fact]
	public void UnreachableFeedShowsMessageBox()
	{
		LoadConfigs();
		string lFeed = Path.Combine(AppContext.BaseDirectory, "ServerStandIn", "www", "hub", "videos.json");
		File.Move(lFeed, lFeed + ".away");
		try
		{
			NavigationTests.Tap("Videos");
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<HubVideosScreen>() != null && UnityEngine.Object.FindObjectOfType<HubVideosScreen>().m_MessageBox.activeSelf));
		}
		finally { File.Move(lFeed + ".away", lFeed); }
		Assert.True(MonoSingleton<PopupManagerGame>.Instance.IsPopupActive());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<HubItem>());
	}
}
