// Stand-in for Unity's UnityEngine.Input, KeyCode and Touch: no keyboard, mouse or touch screen here, so nothing is ever pressed, and nothing touched but what a test's finger sets.
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27, Space = 32, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		P = 112, Q = 113, S = 115, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool anyKeyDown { get { return false; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return touches.Length; } }
		public static Touch[] touches = new Touch[0];
	}
}
