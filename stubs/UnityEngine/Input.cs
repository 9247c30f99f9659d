// Stand-in for the Unity engine: input the host feeds (a touch or click at a point, key presses), each for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		S = 115,
		UpArrow = 273,
		DownArrow = 274
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		static readonly List<KeyCode> nextKeys = new List<KeyCode>(), down = new List<KeyCode>(), up = new List<KeyCode>();
		static Vector3? nextPress;
		static bool pressed;
		static Touch[] current = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && pressed; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		internal static void Press(Vector3 at) { nextPress = at; }
		internal static void Press(KeyCode key) { nextKeys.Add(key); }

		internal static void BeginFrame()
		{
			up.Clear();
			up.AddRange(down);
			down.Clear();
			down.AddRange(nextKeys);
			nextKeys.Clear();
			pressed = nextPress.HasValue;
			// A press here is both a mouse click and a one-frame touch in phase Began, and no
			// Ended phase ever follows. In Unity a mouse click alone gives no touch.
			current = pressed ? new[] { new Touch { position = nextPress.Value, phase = TouchPhase.Began } } : new Touch[0];
			if (pressed)
				mousePosition = nextPress.Value;
			nextPress = null;
		}

		internal static void Reset()
		{
			nextKeys.Clear();
			down.Clear();
			up.Clear();
			nextPress = null;
			pressed = false;
			current = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}
}
