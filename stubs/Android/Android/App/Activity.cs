// Stand-in for android.app.Activity: one screen with its intent, window, content view, fragments and menu hooks.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : ContextWrapper
	{
		FragmentManager _fragmentManager;
		Window _window;

		/// <summary>The intent that started the activity.</summary>
		public Intent Intent { get; set; }

		public string Title { get; set; }

		/// <summary>The theme set last with SetTheme.</summary>
		public int ThemeResId { get; private set; }

		/// <summary>True once Finish was called: the runtime host then destroys the activity.</summary>
		public bool IsFinishing { get; private set; }

		public Window Window
		{
			get
			{
				if (_window == null)
					_window = new Window(this);
				return _window;
			}
		}

		public IWindowManager WindowManager { get { return Window.WindowManager; } }

		public FragmentManager FragmentManager
		{
			get
			{
				if (_fragmentManager == null)
					_fragmentManager = new FragmentManager(this);
				return _fragmentManager;
			}
		}

		public LayoutInflater LayoutInflater { get { return LayoutInflater.From(this); } }

		public MenuInflater MenuInflater { get { return new MenuInflater(this); } }

		public virtual void SetTheme(int resid)
		{
			ThemeResId = resid;
		}

		public void SetContentView(int layoutResID)
		{
			Window.SetContentView(LayoutInflater.Inflate(layoutResID, null));
		}

		public View FindViewById(int id)
		{
			return Window.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return FindViewById(id) as T;
		}

		public void RunOnUiThread(Action action)
		{
			MainThread.Post(action);
		}

		public void Finish()
		{
			IsFinishing = true;
		}

		/// <summary>Names the animations for the next screen change; the stand-in shows none.</summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim)
		{
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		/// <summary>Back finishes the activity; other keys are not handled here.</summary>
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back)
			{
				OnBackPressed();
				return true;
			}
			return false;
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
		}

		public virtual void OnLowMemory()
		{
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnPostCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnDestroy()
		{
		}
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1,
	}
}
