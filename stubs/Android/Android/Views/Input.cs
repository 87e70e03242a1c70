// Stand-in for android.view.MotionEvent and KeyEvent: the touches and key presses delivered to the app.
namespace Android.Views
{
	/// <summary>
	/// Only the action, no coordinates or pointers, unlike Android's MotionEvent.
	/// </summary>
	public sealed class MotionEvent : Java.Lang.Object
	{
		public MotionEvent(MotionEventActions action)
		{
			Action = action;
		}

		public MotionEventActions Action { get; }
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
	}

	public sealed class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; }

		public Keycode KeyCode { get; }
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
	}

	public enum Keycode
	{
		Back = 4,
		VolumeUp = 24,
		VolumeDown = 25,
	}
}
