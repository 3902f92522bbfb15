// Stand-in for the Unity engine: Input, KeyCode and TouchPhase. The host's commands set the state
// (through EventSystem and Input.PressKey); a "down" or "up" answers true during the frame that follows.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		private static bool s_MouseHeld;
		private static int s_MouseDownFrame = -1;
		private static int s_MouseUpFrame = -1;
		private static Vector3 s_MousePosition;
		private static readonly Dictionary<KeyCode, int> s_KeyFrame = new Dictionary<KeyCode, int>();

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == s_MouseDownFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == s_MouseUpFrame; }

		public static bool GetKeyDown(KeyCode key)
		{
			int f;
			return s_KeyFrame.TryGetValue(key, out f) && f == Time.frameCount;
		}

		/// <summary>Stand-in only: the key goes down during the next frame (GetKeyDown true then).</summary>
		public static void PressKey(KeyCode key)
		{
			s_KeyFrame[key] = Time.frameCount + 1;
		}

		/// <summary>Stand-in only (EventSystem): the pointer goes down or up at a screen position.</summary>
		internal static void SetMouse(bool down, Vector3 position)
		{
			s_MousePosition = position;
			if (down)
			{
				s_MouseHeld = true;
				s_MouseDownFrame = Time.frameCount + 1;
			}
			else
			{
				s_MouseHeld = false;
				s_MouseUpFrame = Time.frameCount + 1;
			}
		}
	}
}
