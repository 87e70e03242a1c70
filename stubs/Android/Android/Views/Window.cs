// Stand-in for android.view.Window, WindowManager and Display: an activity's window on the device's screen.
using System;
using Android.App;
using Android.Graphics;

namespace Android.Views
{
	public sealed class Window : Java.Lang.Object
	{
		internal Window(Activity activity)
		{
			DecorView = new ViewGroup(activity);
			WindowManager = new WindowManager();
		}

		/// <summary>The window's top view, holding the content view.</summary>
		public ViewGroup DecorView { get; }

		public WindowManagerFlags Flags { get; private set; }

		public Color StatusBarColor { get; private set; }

		public IWindowManager WindowManager { get; }

		public void AddFlags(WindowManagerFlags flags)
		{
			Flags |= flags;
		}

		public void ClearFlags(WindowManagerFlags flags)
		{
			Flags &= ~flags;
		}

		public void SetStatusBarColor(Color color)
		{
			StatusBarColor = color;
		}

		public void SetContentView(View view)
		{
			DecorView.RemoveAllViews();
			DecorView.AddView(view);
		}

		public View FindViewById(int id)
		{
			return DecorView.FindViewById(id);
		}
	}

	public interface IWindowManager : Android.Runtime.IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	/// <summary>The device's screen. It has no system bars, so its usable size is its full size.</summary>
	public sealed class Display : Java.Lang.Object
	{
		internal Display()
		{
		}

		public void GetSize(Point outSize)
		{
			GetRealSize(outSize);
		}

		public void GetRealSize(Point outSize)
		{
			var metrics = Application.Context.Resources.DisplayMetrics;
			outSize.X = metrics.WidthPixels;
			outSize.Y = metrics.HeightPixels;
		}
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 128,
		TranslucentStatus = 67108864,
		TranslucentNavigation = 134217728,
	}
}
