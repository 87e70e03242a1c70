// Stand-in for android.app.Fragment, ListFragment, FragmentManager and FragmentTransaction.
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	/// <summary>
	/// Every lifecycle callback gets a null saved-state bundle, even after the activity is
	/// recreated, unlike Android, which passes the bundle it saved. The fragment store drives these
	/// callbacks through the IFragmentPeer calls.
	/// </summary>
	public class Fragment : Java.Lang.Object, IFragmentPeer
	{
		FragmentRecord _record;

		/// <summary>The activity the fragment is added to, else null.</summary>
		public Activity Activity { get; internal set; }

		public FragmentManager FragmentManager { get; internal set; }

		public string Tag { get { return _record?.Tag; } }

		public Bundle Arguments { get; set; }

		public bool RetainInstance { get; set; }

		public bool IsAdded { get { return Activity != null; } }

		/// <summary>The view OnCreateView returned.</summary>
		public View View { get; internal set; }

		/// <summary>
		/// On a detached fragment, Resources and StartActivity throw NullReferenceException, unlike
		/// Android, which throws IllegalStateException.
		/// </summary>
		public Resources Resources { get { return Activity.Resources; } }

		public void StartActivity(Intent intent)
		{
			Activity.StartActivity(intent);
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnViewCreated(View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState)
		{
		}

		public virtual void OnStart()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}

		FragmentRecord IFragmentPeer.Record { get { return _record; } set { _record = value; } }
		bool IFragmentPeer.Retained { get { return RetainInstance; } }
		View IFragmentPeer.View { get { return View; } set { View = value; } }

		void IFragmentPeer.Attach(Activity activity, Java.Lang.Object manager)
		{
			Activity = activity;
			FragmentManager = (FragmentManager)manager;
		}

		void IFragmentPeer.Detach()
		{
			Activity = null;
			FragmentManager = null;
		}

		void IFragmentPeer.PerformCreate() { OnCreate(null); }
		View IFragmentPeer.PerformCreateView(LayoutInflater inflater, ViewGroup container) { return PerformCreateView(inflater, container); }
		void IFragmentPeer.PerformViewCreated(View view) { OnViewCreated(view, null); }
		void IFragmentPeer.PerformActivityCreated() { PerformActivityCreated(); }
		void IFragmentPeer.PerformStart() { PerformStart(); }
		void IFragmentPeer.PerformResume() { OnResume(); }
		void IFragmentPeer.PerformPause() { OnPause(); }
		void IFragmentPeer.PerformStop() { PerformStop(); }
		void IFragmentPeer.PerformDestroyView() { PerformDestroyView(); }
		void IFragmentPeer.PerformDestroy() { OnDestroy(); }

		internal virtual View PerformCreateView(LayoutInflater inflater, ViewGroup container)
		{
			return OnCreateView(inflater, container, null);
		}

		internal virtual void PerformActivityCreated()
		{
			OnActivityCreated(null);
		}

		internal virtual void PerformStart()
		{
			OnStart();
		}

		internal virtual void PerformStop()
		{
			OnStop();
		}

		internal virtual void PerformDestroyView()
		{
			OnDestroyView();
		}
	}

	public class ListFragment : Fragment
	{
		IListAdapter _adapter;

		public ListView ListView { get; private set; }

		public IListAdapter ListAdapter
		{
			get { return _adapter; }
			set
			{
				_adapter = value;
				if (ListView != null)
					ListView.Adapter = value;
			}
		}

		/// <summary>Without a layout of its own a list fragment shows a plain list (id android:id/list).</summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The view is a bare ListView. On Android, ListFragment inflates a layout that also
			// holds a progress indicator and an empty-text view.
			ListView = new ListView(Activity);
			ListView.Id = ResourceTable.ListId;
			ListView.Adapter = _adapter;
			ListView.ItemClick += (sender, e) => OnListItemClick(ListView, e.View, e.Position, e.Id);
			return ListView;
		}

		public virtual void OnListItemClick(ListView l, View v, int position, long id)
		{
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal FragmentManager(Activity activity)
		{
			Store = new FragmentStore(activity, this);
		}

		internal FragmentStore Store { get; }

		/// <summary>Committed transactions not run yet.</summary>
		internal List<System.Action> Pending { get; } = new List<System.Action>();

		/// <summary>Runs the committed transactions now, not in their later message.</summary>
		public bool ExecutePendingTransactions()
		{
			var pending = Pending.ToArray();
			foreach (var run in pending)
				run();
			return pending.Length > 0;
		}

		public Fragment FindFragmentByTag(string tag)
		{
			return Store.FindByTag(tag) as Fragment;
		}

		public T FindFragmentByTag<T>(string tag) where T : Fragment
		{
			return FindFragmentByTag(tag) as T;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}
	}

	/// <summary>Fragments to add; committed, they are added in a later message of the main thread (or by ExecutePendingTransactions), as on Android.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager _manager;
		readonly List<KeyValuePair<Fragment, string>> _added = new List<KeyValuePair<Fragment, string>>();

		internal FragmentTransaction(FragmentManager manager)
		{
			_manager = manager;
		}

		public FragmentTransaction Add(Fragment fragment, string tag)
		{
			_added.Add(new KeyValuePair<Fragment, string>(fragment, tag));
			return this;
		}

		public int Commit()
		{
			var store = _manager.Store;
			if (store.Activity.IsDestroyed)
				throw new Java.Lang.IllegalStateException("Activity has been destroyed");
			System.Action run = null;
			run = () =>
			{
				if (!_manager.Pending.Remove(run) || store.Activity.IsDestroyed)
					return;
				foreach (var a in _added)
					store.Add(a.Key, a.Value, 0);
			};
			_manager.Pending.Add(run);
			MainThread.Post(run);
			// Commit always returns 0, unlike Android, which returns a negative number for a
			// transaction not added to the back stack.
			return 0;
		}
	}
}
