using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine world and persistent data folder for each test, frames run
/// as the host runs them, and the design bundles opened as the boot opens them.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string mPersistentPath;
	/// <summary>What the game threw during the test (the engine logs an exception of a message or a coroutine and goes on).</summary>
	protected readonly List<string> mExceptions = new List<string>();
	/// <summary>Parts of the text of exceptions the test expects (faults of the first commit that stay as written); any other fails it.</summary>
	protected readonly List<string> mExpectedExceptions = new List<string>();

	protected GameTest()
	{
		NewWorld();
		Application.logMessageReceived += OnLog;
		mPersistentPath = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(mPersistentPath);
		PlayerLoopStandIn.PersistentDataPath = mPersistentPath;
		// The game's servers come from the app config; until a test reads one, they point at a
		// loopback port where nothing answers, never at the addresses written in the code.
		ApplicationManager.Configuration lNoServers = new ApplicationManager.Configuration();
		lNoServers.m_GameServerURL = lNoServers.m_LegoIdServerURL = NO_SERVER;
		FrimaEngine.MonoSingleton<Where2GoManager>.Instance.UpdateGameServerAndLegoIdServerUrlFromConfig(lNoServers);
	}

	protected const string NO_SERVER = "http://127.0.0.1:1";

	/// <summary>An empty engine world, as a new run of the game starts in.</summary>
	protected static void NewWorld()
	{
		// What the objects do as the app quits is not the game's frames (e.g. a popup's OnDestroy reaching a destroyed singleton).
		sQuitting = true;
		PlayerLoopStandIn.Reset();
		sQuitting = false;
		UnityEngine.Random.InitState(1);
		// The screen manager's static events, the power registry and the hub's feeds outlive their objects
		// (the game fills them once a run): a new world starts with none.
		typeof(HubData).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		foreach (FieldInfo lEvent in typeof(FrimaEngine.ScreenManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
		{
			if (typeof(Delegate).IsAssignableFrom(lEvent.FieldType)) lEvent.SetValue(null, null);
		}
		foreach (FieldInfo lRegistry in typeof(PowerUtil).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
		{
			(lRegistry.GetValue(null) as System.Collections.ICollection as System.Collections.IDictionary)?.Clear();
			(lRegistry.GetValue(null) as System.Collections.IList)?.Clear();
		}
	}

	static bool sQuitting;

	void OnLog(string aText, string aStack, LogType aType)
	{
		if (aType == LogType.Exception && !sQuitting) mExceptions.Add(aText + Environment.NewLine + aStack);
	}

	public virtual void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		PlayerLoopStandIn.Reset();
		try { Directory.Delete(mPersistentPath, true); } catch (IOException) { }
		string[] lUnexpected = mExceptions.Where(e => !mExpectedExceptions.Any(e.Contains)).ToArray();
		Assert.True(lUnexpected.Length == 0, string.Join(Environment.NewLine, lUnexpected));
	}

	/// <summary>Opens bundles of Assets/AssetBundles/V1 as if downloaded, e.g. "DesignBalancing/Item".</summary>
	protected static void OpenBundles(params string[] aNames)
	{
		foreach (string lName in aNames)
		{
			AssetStandIn.AddBundleRoot(Path.Combine(AppContext.BaseDirectory, "AssetBundles", "V1", lName));
		}
	}

	/// <summary>
	/// The launcher scene's managers with the design and power bundles opened and the progression and
	/// loot initialised, as the boot leaves them, without the boot chain.
	/// </summary>
	protected static void LaunchManagers()
	{
		foreach (string lFile in Directory.GetFiles(Path.Combine(AssetStandIn.Root, "Launcher"), "*.json").OrderBy(f => f, StringComparer.Ordinal))
		{
			string lName = Path.GetFileNameWithoutExtension(lFile);
			if (lName != "ManagerLauncher") UnityEngine.Object.Instantiate(Resources.Load("Launcher/" + lName));
		}
		OpenBundles("DesignBalancing/DailyBonus", "DesignBalancing/Item", "DesignBalancing/Loot", "DesignBalancing/Mission", "DesignBalancing/Progression", "DesignBalancing/Zone", "Power/Design/Data");
		FrimaEngine.MonoSingleton<ProgressionManager>.Instance.InitProgression();
		FrimaEngine.MonoSingleton<LootManager>.Instance.Initialize();
		Run(0.1f);
	}

	/// <summary>Runs the player loop for this much game time.</summary>
	protected static void Run(float aSeconds)
	{
		for (float t = 0f; t < aSeconds; t += Program.FRAME_TIME)
		{
			PlayerLoopStandIn.RunFrame(Program.FRAME_TIME);
		}
	}

	/// <summary>Runs frames until the condition holds (giving real time to network answers); false on timeout.</summary>
	protected static bool RunUntil(Func<bool> aCondition, float aMaxSeconds = 30f)
	{
		Stopwatch lWatch = Stopwatch.StartNew();
		while (!aCondition())
		{
			if (lWatch.Elapsed.TotalSeconds > aMaxSeconds) return false;
			PlayerLoopStandIn.RunFrame(Program.FRAME_TIME);
			Thread.Sleep(1);
		}
		return true;
	}
}

/// <summary>The server stand-in (stubs/Server), started on a free loopback port for the tests that need it.</summary>
public sealed class ServerFixture : IDisposable
{
	public readonly string Url;
	readonly Process mProcess;

	public ServerFixture()
	{
		TcpListener lProbe = new TcpListener(IPAddress.Loopback, 0);
		lProbe.Start();
		int lPort = ((IPEndPoint)lProbe.LocalEndpoint).Port;
		lProbe.Stop();
		Url = "http://127.0.0.1:" + lPort;
		string lServer = Path.Combine(AppContext.BaseDirectory, "ServerStandIn", "Server.dll");
		mProcess = Process.Start(new ProcessStartInfo("dotnet", "\"" + lServer + "\" " + lPort)
		{
			RedirectStandardOutput = true,
			RedirectStandardInput = true,
			UseShellExecute = false,
			WorkingDirectory = Path.GetDirectoryName(lServer),
		});
		string lLine;
		while ((lLine = mProcess.StandardOutput.ReadLine()) != null && !lLine.StartsWith("listening")) { }
		new Thread(() => { while (mProcess.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
	}

	public void Dispose()
	{
		try { mProcess.Kill(true); } catch (InvalidOperationException) { }
		mProcess.Dispose();
	}
}
