using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Vuforia;
using Xunit;

/// <summary>
/// Sharing a power by QR code: the sender's code, rendered by ZXing, shown to the receiver's scanner camera.
/// </summary>
public class QRTests : GameTest
{
	static PowerProgressionManager Powers { get { return ScanTests.Powers; } }

	public override void Dispose()
	{
		QRCodeHandler.StopCodeReader();
		// The reader thread ends at its next turn: the next test's reader must not run beside it.
		System.Reflection.FieldInfo lThread = typeof(QRCodeHandler).GetField("m_ReaderThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		SpinWait.SpinUntil(() => lThread.GetValue(null) == null, 10000);
		CameraDevice.Instance.ClearImage();
		base.Dispose();
	}

	/// <summary>The code image held in front of the receiver's camera (its grey levels, as the camera delivers them).</summary>
	static void ShowToCamera(Texture2D aCode)
	{
		byte[] lGrey = aCode.GetPixels32().Select(c => (byte)(0.299f * c.r + 0.587f * c.g + 0.114f * c.b)).ToArray();
		CameraDevice.Instance.PresentImage(lGrey, aCode.width, aCode.height);
	}

	[Fact]
	public void SharedCodeGivesReceiverThePowerAtSendersLevel()
	{
		ScanTests.StartWithFirstPowerOnly();
		FrimaEngine.MonoSingleton<TutorialManager>.Instance.LoadTutorialScreen();	// as the boot does
		// The share video (a first share plays it), as the video cache leaves it on the device.
		System.IO.File.WriteAllText(System.IO.Directory.CreateDirectory(FrimaEngine.MonoSingleton<VideoCachingManager>.Instance.LocalVideoPath).FullName + "/Touchpoint_8.mp4", "video");
		// The sender has Thundershock at 3 stars, equipped first: the collection opens on it; its friend scan button shows the code.
		Powers.UnlockPower(EPower.THUNDERSHOCK, 3);
		FrimaEngine.MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(0, EPower.THUNDERSHOCK);
		PlayerLoopStandIn.LevelLoaded += aLevel => { if (aLevel == "FriendScan") new GameObject("FriendScan").AddComponent<FriendScanManager>(); };	// the level's object (scenes are not written)
		NavigationTests.Tap("FortrexButton", 0.5f);
		NavigationTests.Tap("PowerCollection", 2f);
		NavigationTests.Tap("FriendScan");
		FriendScanPowerShareFX lShare = null;
		Assert.True(RunUntil(() => (lShare = UnityEngine.Object.FindObjectOfType<FriendScanPowerShareFX>()) != null, 10f));
		Assert.Equal("3", UnityEngine.Object.FindObjectOfType<FriendScanScreen>().m_StarLabel.text);
		Assert.True(FrimaEngine.MonoSingleton<TutorialManager>.Instance.IsSingleTutorialComplete(ETutorialStep.SharePower));
		Texture2D lCode = lShare.m_Code.GetComponent<Renderer>().material.mainTexture as Texture2D;

		// The receiver does not have it.
		Powers.ClearProgression();
		Powers.UnlockPower(TutorialManager.INITIAL_POWER);
		ScanTests.OpenScanner();
		ShowToCamera(lCode);
		ScanTests.AssertPowerCollectionOpensWith(EPower.THUNDERSHOCK);
		Assert.Equal(3, Powers.GetProgression(EPower.THUNDERSHOCK).StarCount);
		Assert.Equal(2f, Powers.ScanEnergy, 2);
		Assert.Equal(3, ScanTests.SavedStars(EPower.THUNDERSHOCK));
	}

	// T<seconds>: the time the code carries, from now; the last field is the sender's time zone offset.
	[Theory]
	[InlineData("SHDPWR/1001/3/T-600/T-300/0", "ShieldScanUI/CodeExpiredTitle")]
	[InlineData("SHDPWR/1001/3/T3600/T3900/0", "ShieldScanUI/TimeZoneErrorTitle")]
	[InlineData("https://example.com/T0", "ShieldScanUI/InvalidCodeTitle")]
	public void BadCodeShowsItsPopupAndGivesNothing(string aCode, string aTitle)
	{
		NavigationTests.OpenMainMenu();
		string lText = Regex.Replace(aCode, @"T(-?\d+)", m => DateTime.Now.AddSeconds(int.Parse(m.Groups[1].Value)).Ticks.ToString());
		Texture2D lCode = null;
		QRCodeHandler.GenerateCode(lText, Color.white, Color.black, t => lCode = t);
		int lStars = Powers.GetProgression(EPower.THUNDERSHOCK).StarCount;
		float lEnergy = Powers.ScanEnergy;
		ScanTests.OpenScanner();
		ShowToCamera(lCode);
		Assert.True(RunUntil(() => SignInTests.ShownPopupText() != null, 10f));
		Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation(aTitle), UnityEngine.Object.FindObjectOfType<GenericPopupInfo>().Title.text);

		// The camera turns away; a detection pending from the last frame with the code shows the popup once more.
		CameraDevice.Instance.PresentImage(Enumerable.Repeat((byte)255, 64 * 64).ToArray(), 64, 64);
		for (int i = 0; i < 2 && SignInTests.ShownPopupText() != null; i++)
		{
			Assert.True(Program.Tap("OK"));
			Run(1f);
			Thread.Sleep(600);
			Run(1f);
		}
		Assert.Null(SignInTests.ShownPopupText());
		Assert.Equal("ShieldScanner", Application.loadedLevelName);
		Assert.Equal(lStars, Powers.GetProgression(EPower.THUNDERSHOCK).StarCount);
		Assert.Equal(lEnergy, Powers.ScanEnergy, 2);
	}
}
