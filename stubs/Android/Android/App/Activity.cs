// Stand-in for android.app.Activity: one screen with its intent, window, content view, fragments and menu hooks.
using System;
using System.Collections.Generic;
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

		/// <summary>Where the activity is in its lifecycle, as the runtime host moved it.</summary>
		internal ActivityState State { get; set; }

		internal bool IsDestroyed { get { return State == ActivityState.Destroyed; } }

		/// <summary>The managers of its fragments (framework and support), moved with it.</summary>
		internal readonly List<FragmentStore> FragmentStores = new List<FragmentStore>();

		/// <summary>The state its fragments are at (FragmentStore.Created ...).</summary>
		internal int FragmentLevel { get; private set; }

		/// <summary>Set by the runtime host on a recreated activity: gives the fragments of the old one back in OnCreate.</summary>
		internal Action RestoreFragments;

		/// <summary>The view states of the activity this one was recreated from, given back after OnStart.</summary>
		internal Dictionary<int, object> SavedViewState;

		/// <summary>The options menu, made when the activity is first shown.</summary>
		internal Menu OptionsMenu { get; set; }

		internal void DispatchFragments(int level, bool keepRetained)
		{
			FragmentLevel = level;
			foreach (var store in FragmentStores.ToArray())
				store.Dispatch(level, keepRetained);
		}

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
			Window.SetContentView(LayoutInflater.Inflate(layoutResID, Window.DecorView, false));
		}

		public View FindViewById(int id)
		{
			return Window.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return FindViewById(id) as T;
		}

		/// <summary>Runs the action now on the UI thread, else queues it there.</summary>
		public void RunOnUiThread(Action action)
		{
			MainThread.RunOnUiThread(action);
		}

		/// <summary>The runtime host closes the activity after the current message.</summary>
		public void Finish()
		{
			IsFinishing = true;
			MainThread.Post(() => { });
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

		/// <summary>Its fragments (those of a recreated activity given back) come to the created state.</summary>
		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			var restore = RestoreFragments;
			RestoreFragments = null;
			restore?.Invoke();
			DispatchFragments(FragmentStore.Created, false);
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

		protected virtual void OnStop()
		{
		}

		protected virtual void OnRestart()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		internal void PerformCreate()
		{
			State = ActivityState.Created;
			OnCreate(null);
			DispatchFragments(FragmentStore.ActivityCreated, false);
		}

		internal void PerformStart(bool restart)
		{
			if (restart)
				OnRestart();
			OnStart();
			State = ActivityState.Started;
			DispatchFragments(FragmentStore.Started, false);
			if (SavedViewState != null)
			{
				View.RestoreHierarchyState(Window.DecorView, SavedViewState);
				SavedViewState = null;
			}
			if (!restart)
				OnPostCreate(null);
		}

		internal void PerformResume()
		{
			OnResume();
			State = ActivityState.Resumed;
			DispatchFragments(FragmentStore.Resumed, false);
			if (OptionsMenu == null)
			{
				OptionsMenu = new Menu(this);
				OnCreateOptionsMenu(OptionsMenu);
			}
		}

		internal void PerformPause()
		{
			DispatchFragments(FragmentStore.Started, false);
			OnPause();
			State = ActivityState.Paused;
		}

		internal void PerformStop()
		{
			DispatchFragments(FragmentStore.ActivityCreated, false);
			OnStop();
			State = ActivityState.Stopped;
		}

		/// <summary>Destroys the activity; when it is recreated, its retained fragments outlive it.</summary>
		internal void PerformDestroy(bool recreating)
		{
			DispatchFragments(FragmentStore.Initializing, recreating);
			OnDestroy();
			State = ActivityState.Destroyed;
		}

		/// <summary>A new intent for the running activity; Intent keeps the first one, as on Android.</summary>
		internal void PerformNewIntent(Intent intent)
		{
			OnNewIntent(intent);
		}

		internal void PerformMenuItemSelected(IMenuItem item)
		{
			OnOptionsItemSelected(item);
		}

		internal bool PerformKeyDown(Keycode keyCode)
		{
			return OnKeyDown(keyCode, new KeyEvent(KeyEventActions.Down, keyCode));
		}
	}

	internal enum ActivityState
	{
		Initial,
		Created,
		Started,
		Resumed,
		Paused,
		Stopped,
		Destroyed,
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1,
	}
}
