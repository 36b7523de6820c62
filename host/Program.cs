// The start: does Unity's part and no more. It sets the persistent data folder, creates the objects
// that the launcher scene holds (the prefab assets in Assets/Launcher), runs the player loop at a fixed frame
// time and reads the player's actions from standard input, one a line:
//   tap NAME     presses the active button whose GameObject is named NAME
//   key K        presses the key K (a UnityEngine.KeyCode name, e.g. Escape)
//   touch X Y    touches the screen at pixel (X, Y) and lifts the finger the next frame
//   type TEXT    types TEXT into the active input field, in place of what it held
//   wait SECONDS runs the game for that long
//   quit         quits the game; so does the end of the input
// usage: dotnet run --project host -- [persistent data folder] [asset host URL]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public const float FRAME_TIME = 1f / 30f;
	public const string DEFAULT_ASSET_HOST = "http://127.0.0.1:8642";

	public static int Main(string[] aArgs)
	{
		string lPersistentPath = aArgs.Length > 0 ? aArgs[0] : Path.Combine(Path.GetTempPath(), "GamePersistentData");
		string lAssetHost = aArgs.Length > 1 ? aArgs[1] : DEFAULT_ASSET_HOST;

		FrimaEngine.ScreenManager.OnScreenLoaded += (aData, aScreen) => Console.WriteLine("[screen] shown " + aScreen.name);
		FrimaEngine.ScreenManager.OnScreenDestroyed += (aData, aScreen) => Console.WriteLine("[screen] hidden " + aScreen.name);
		PlayerLoopStandIn.LevelLoaded += aLevel => Console.WriteLine("[level] " + aLevel);

		Boot(lPersistentPath, lAssetHost);

		Queue<string> lInput = new Queue<string>();
		bool lInputEnded = false;
		Thread lReader = new Thread(() =>
		{
			string lLine;
			while ((lLine = Console.ReadLine()) != null)
			{
				lock (lInput) lInput.Enqueue(lLine);
			}
			lock (lInput) lInputEnded = true;
		});
		lReader.IsBackground = true;
		lReader.Start();

		float lWaitUntil = 0f;
		while (!PlayerLoopStandIn.QuitRequested)
		{
			if (Time.unscaledTime >= lWaitUntil)
			{
				string lCommand = null;
				lock (lInput)
				{
					if (lInput.Count > 0) lCommand = lInput.Dequeue();
					else if (lInputEnded) lCommand = "quit";
				}
				if (lCommand != null) lWaitUntil = Time.unscaledTime + Execute(lCommand.Trim());
			}
			RunFrame();
		}
		RunFrame();
		return 0;
	}

	/// <summary>
	/// Points the game at the asset host through its routing setting (the where2go file the game
	/// reads when its routing service is off), creates the launcher scene's objects and launches the
	/// managers.
	/// </summary>
	public static void Boot(string aPersistentPath, string aAssetHost)
	{
		PlayerLoopStandIn.PersistentDataPath = aPersistentPath;
		string lConfigs = Path.Combine(aPersistentPath, "Resources", "Configs");
		Directory.CreateDirectory(lConfigs);
		File.WriteAllText(Path.Combine(lConfigs, "where2go.json"), "{\"host\":\"" + aAssetHost + "\"}");

		string[] lSceneObjects = Directory.GetFiles(Path.Combine(AssetStandIn.Root, "Launcher"), "*.json");
		Array.Sort(lSceneObjects, StringComparer.Ordinal);
		foreach (string lFile in lSceneObjects)
		{
			UnityEngine.Object.Instantiate(Resources.Load("Launcher/" + Path.GetFileNameWithoutExtension(lFile)));
		}
		FrimaEngine.ManagerLauncher.Launch();
	}

	/// <summary>One frame of the player loop, held to the real frame time.</summary>
	public static void RunFrame()
	{
		DateTime lStart = DateTime.UtcNow;
		PlayerLoopStandIn.RunFrame(FRAME_TIME);
		int lLeft = (int)(FRAME_TIME * 1000 - (DateTime.UtcNow - lStart).TotalMilliseconds);
		if (lLeft > 0) Thread.Sleep(lLeft);
	}

	/// <summary>Presses the active, interactable button whose GameObject has this name.</summary>
	public static bool Tap(string aName)
	{
		foreach (Button lButton in UnityEngine.Object.FindObjectsOfType<Button>())
		{
			if (lButton.gameObject.name == aName && lButton.gameObject.activeInHierarchy && lButton.Press()) return true;
		}
		return false;
	}

	/// <summary>
	/// Types the text into the active, interactable input field as a keyboard would, one character at
	/// a time, each changing the field's text and raising its value-change event.
	/// </summary>
	public static bool Type(string aText)
	{
		foreach (InputField lField in UnityEngine.Object.FindObjectsOfType<InputField>())
		{
			if (!lField.gameObject.activeInHierarchy || !lField.IsInteractable()) continue;
			lField.text = string.Empty;
			for (int i = 1; i <= aText.Length; i++) lField.text = aText.Substring(0, i);
			return true;
		}
		return false;
	}

	/// <summary>Runs one command; returns how long the game runs before the next one.</summary>
	static float Execute(string aCommand)
	{
		Console.WriteLine("> " + aCommand);
		string[] lParts = aCommand.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (lParts.Length == 0) return 0f;
		string lArgument = lParts.Length > 1 ? lParts[1].Trim() : string.Empty;
		switch (lParts[0])
		{
			case "tap":
				if (!Tap(lArgument)) Console.WriteLine("no active button named " + lArgument);
				return 0.5f;
			case "key":
				KeyCode lKey;
				if (Enum.TryParse(lArgument, true, out lKey)) InputStandIn.PressKey(lKey);
				else Console.WriteLine("unknown key " + lArgument);
				return 0.5f;
			case "type":
				if (!Type(lArgument)) Console.WriteLine("no active input field");
				return 0.5f;
			case "touch":
				string[] lXY = lArgument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				float lX, lY;
				if (lXY.Length == 2 && float.TryParse(lXY[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lX)
					&& float.TryParse(lXY[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lY)) InputStandIn.Touch(new Vector2(lX, lY));
				else Console.WriteLine("touch needs X Y");
				return 0.5f;
			case "wait":
				float lSeconds;
				float.TryParse(lArgument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lSeconds);
				return lSeconds;
			case "quit":
				Application.Quit();
				return 0f;
			default:
				Console.WriteLine("unknown command " + aCommand);
				return 0f;
		}
	}
}
