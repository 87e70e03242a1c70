// Stand-in for the support library's Fragment, ListFragment, FragmentManager and FragmentActivity (Android.Support.V4.App).
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class FragmentActivity : Android.App.Activity
	{
		FragmentManager _supportFragmentManager;

		public FragmentManager SupportFragmentManager
		{
			get
			{
				if (_supportFragmentManager == null)
					_supportFragmentManager = new FragmentManager(this);
				return _supportFragmentManager;
			}
		}
	}

	public class Fragment : Java.Lang.Object, Android.App.IFragmentPeer
	{
		Android.App.FragmentRecord _record;

		/// <summary>The activity the fragment is added to, else null.</summary>
		public FragmentActivity Activity { get; internal set; }

		public FragmentManager FragmentManager { get; internal set; }

		public string Tag { get { return _record?.Tag; } }

		public Bundle Arguments { get; set; }

		public bool RetainInstance { get; set; }

		public bool IsAdded { get { return Activity != null; } }

		/// <summary>The view OnCreateView returned.</summary>
		public View View { get; internal set; }

		/// <summary>
		/// Here and in StartActivity a detached fragment gives a NullReferenceException, where the
		/// support library throws IllegalStateException.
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

		Android.App.FragmentRecord Android.App.IFragmentPeer.Record { get { return _record; } set { _record = value; } }
		bool Android.App.IFragmentPeer.Retained { get { return RetainInstance; } }
		View Android.App.IFragmentPeer.View { get { return View; } set { View = value; } }

		void Android.App.IFragmentPeer.Attach(Android.App.Activity activity, Java.Lang.Object manager)
		{
			Activity = (FragmentActivity)activity;
			FragmentManager = (FragmentManager)manager;
		}

		void Android.App.IFragmentPeer.Detach()
		{
			Activity = null;
			FragmentManager = null;
		}

		/// <summary>
		/// Every Perform call passes null as the saved state, unlike the support library, which
		/// passes the saved bundle when a fragment is recreated.
		/// </summary>
		void Android.App.IFragmentPeer.PerformCreate() { OnCreate(null); }
		View Android.App.IFragmentPeer.PerformCreateView(LayoutInflater inflater, ViewGroup container) { return OnCreateView(inflater, container, null); }
		void Android.App.IFragmentPeer.PerformViewCreated(View view) { OnViewCreated(view, null); }
		void Android.App.IFragmentPeer.PerformActivityCreated() { OnActivityCreated(null); }
		void Android.App.IFragmentPeer.PerformStart() { OnStart(); }
		void Android.App.IFragmentPeer.PerformResume() { OnResume(); }
		void Android.App.IFragmentPeer.PerformPause() { OnPause(); }
		void Android.App.IFragmentPeer.PerformStop() { OnStop(); }
		void Android.App.IFragmentPeer.PerformDestroyView() { OnDestroyView(); }
		void Android.App.IFragmentPeer.PerformDestroy() { OnDestroy(); }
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
			ListView = new ListView(Activity);
			ListView.Id = Android.Content.Res.ResourceTable.ListId;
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
		internal FragmentManager(FragmentActivity activity)
		{
			Store = new Android.App.FragmentStore(activity, this);
		}

		internal Android.App.FragmentStore Store { get; }

		public Fragment FindFragmentByTag(string tag)
		{
			return Store.FindByTag(tag) as Fragment;
		}
	}
}
