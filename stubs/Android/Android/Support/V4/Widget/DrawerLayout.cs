// Stand-in for the support library's DrawerLayout: a layout with a drawer that opens from the side.
using System;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		public const int StateIdle = 0;

		bool _open;

		public DrawerLayout(Context context) : base(context)
		{
		}

		public DrawerLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>The child that slides in: the one placed with layout_gravity start (or left).</summary>
		internal Android.Views.View DrawerView
		{
			get
			{
				foreach (var child in Children)
				{
					string gravity = child.LayoutAttributes?["layout_gravity"];
					if (gravity == "start" || gravity == "left")
						return child;
				}
				return null;
			}
		}

		public event EventHandler<DrawerStateChangedEventArgs> DrawerStateChanged;
		public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

		internal override object SaveState()
		{
			return _open;
		}

		internal override void RestoreState(object state)
		{
			if ((bool)state)
				OpenDrawer((int)Android.Views.GravityFlags.Start);
		}

		public bool IsDrawerOpen(int drawerGravity)
		{
			return _open;
		}

		/// <summary>Opens the drawer at once (there are no frames to animate it in).</summary>
		public void OpenDrawer(int gravity)
		{
			if (_open)
				return;
			_open = true;
			DrawerStateChanged?.Invoke(this, new DrawerStateChangedEventArgs(StateIdle));
		}

		public void CloseDrawers()
		{
			if (!_open)
				return;
			_open = false;
			DrawerStateChanged?.Invoke(this, new DrawerStateChangedEventArgs(StateIdle));
			DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(this));
		}

		public class DrawerStateChangedEventArgs : EventArgs
		{
			public DrawerStateChangedEventArgs(int newState)
			{
				NewState = newState;
			}

			public int NewState { get; }
		}

		public class DrawerClosedEventArgs : EventArgs
		{
			public DrawerClosedEventArgs(Android.Views.View drawerView)
			{
				DrawerView = drawerView;
			}

			public Android.Views.View DrawerView { get; }
		}
	}
}
