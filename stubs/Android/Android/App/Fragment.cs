// Stand-in for android.app.Fragment, ListFragment, FragmentManager and FragmentTransaction.
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Fragment : Java.Lang.Object
	{
		/// <summary>The activity the fragment is added to, else null.</summary>
		public Activity Activity { get; internal set; }

		public FragmentManager FragmentManager { get; internal set; }

		public string Tag { get; internal set; }

		public Bundle Arguments { get; set; }

		public bool RetainInstance { get; set; }

		public bool IsAdded { get { return Activity != null; } }

		/// <summary>The view OnCreateView returned.</summary>
		public View View { get; internal set; }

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

		public virtual void OnDestroy()
		{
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

		/// <summary>Without a layout of its own a list fragment shows a plain list.</summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			ListView = new ListView(Activity);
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
		readonly Activity _activity;
		readonly List<Fragment> _fragments = new List<Fragment>();

		internal FragmentManager(Activity activity)
		{
			_activity = activity;
		}

		public Fragment FindFragmentByTag(string tag)
		{
			return _fragments.Find(f => f.Tag == tag);
		}

		public T FindFragmentByTag<T>(string tag) where T : Fragment
		{
			return FindFragmentByTag(tag) as T;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		internal void Add(Fragment fragment, string tag)
		{
			fragment.Tag = tag;
			fragment.FragmentManager = this;
			fragment.Activity = _activity;
			_fragments.Add(fragment);
		}

		internal void Remove(Fragment fragment)
		{
			_fragments.Remove(fragment);
			fragment.Activity = null;
			fragment.FragmentManager = null;
		}
	}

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

		/// <summary>Applies the transaction at once.</summary>
		public int Commit()
		{
			foreach (var a in _added)
				_manager.Add(a.Key, a.Value);
			return 0;
		}
	}
}
