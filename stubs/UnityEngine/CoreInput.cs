// Stand-in for the Unity engine (UnityEngine): Input, fed from a queue that the host and tests fill through InputStandIn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds only some of Unity's key codes, but each one listed keeps the value Unity gives it, so
	/// sums such as KeyCode.Mouse0 + 1 land on Mouse1 as they do in Unity.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	// The stand-in's own input queue: each queued step is applied at the start of one frame, in order.
	public static class InputStandIn
	{
		internal static readonly Queue<Action> sSteps = new Queue<Action>();
		// The key goes down at the next frame and up at the one after.
		public static void PressKey(KeyCode aKey) { sSteps.Enqueue(() => Input.Down(aKey)); sSteps.Enqueue(() => Input.Up(aKey)); }
		// A tap at a screen position: finger (and mouse button 0) down for one frame, up the next.
		public static void Touch(Vector2 aPosition) { Touch(aPosition, TouchPhase.Began); Touch(aPosition, TouchPhase.Ended); }
		public static void Touch(Vector2 aPosition, TouchPhase aPhase)
		{
			sSteps.Enqueue(() =>
			{
				Input.sMousePosition = aPosition;
				Input.sTouches.Add(new UnityEngine.Touch { fingerId = 0, position = aPosition, phase = aPhase, tapCount = 1, deltaTime = Time.deltaTime });
				if (aPhase == TouchPhase.Began) Input.Down(KeyCode.Mouse0);
				else if (aPhase == TouchPhase.Ended || aPhase == TouchPhase.Canceled) Input.Up(KeyCode.Mouse0);
			});
		}
		public static void SetMousePosition(Vector3 aPosition) { sSteps.Enqueue(() => Input.sMousePosition = aPosition); }
		public static int Pending { get { return sSteps.Count; } }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>();
		internal static readonly List<Touch> sTouches = new List<Touch>();
		internal static Vector3 sMousePosition;
		/// <summary>
		/// Nothing in this stub reads this flag, and a queued touch step only ever adds finger 0;
		/// in Unity, turning it off stops more than one touch being reported.
		/// </summary>
		public static bool multiTouchEnabled = true;

		internal static void Down(KeyCode k) { if (sHeld.Add(k)) sDown.Add(k); }
		internal static void Up(KeyCode k) { if (sHeld.Remove(k)) sUp.Add(k); }
		internal static void BeginFrame()
		{
			sDown.Clear(); sUp.Clear(); sTouches.Clear();
			if (InputStandIn.sSteps.Count > 0) InputStandIn.sSteps.Dequeue()();
		}
		internal static void Clear() { sHeld.Clear(); InputStandIn.sSteps.Clear(); sDown.Clear(); sUp.Clear(); sTouches.Clear(); sMousePosition = Vector3.zero; }

		public static bool GetKey(KeyCode aKey) { return sHeld.Contains(aKey); }
		public static bool GetKeyDown(KeyCode aKey) { return sDown.Contains(aKey); }
		public static bool GetKeyUp(KeyCode aKey) { return sUp.Contains(aKey); }
		public static bool GetMouseButton(int aButton) { return GetKey(KeyCode.Mouse0 + aButton); }
		public static bool GetMouseButtonDown(int aButton) { return GetKeyDown(KeyCode.Mouse0 + aButton); }
		public static bool GetMouseButtonUp(int aButton) { return GetKeyUp(KeyCode.Mouse0 + aButton); }
		public static Vector3 mousePosition { get { return sMousePosition; } }
		public static int touchCount { get { return sTouches.Count; } }
		public static Touch[] touches { get { return sTouches.ToArray(); } }
	}
}
