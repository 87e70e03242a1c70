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

	public class Fragment : Java.Lang.Object
	{
		/// <summary>The activity the fragment is added to, else null.</summary>
		public FragmentActivity Activity { get; internal set; }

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
		readonly FragmentActivity _activity;
		readonly List<Fragment> _fragments = new List<Fragment>();

		internal FragmentManager(FragmentActivity activity)
		{
			_activity = activity;
		}

		public Fragment FindFragmentByTag(string tag)
		{
			return _fragments.Find(f => f.Tag == tag);
		}

		internal void Add(Fragment fragment, string tag)
		{
			fragment.Tag = tag;
			fragment.FragmentManager = this;
			fragment.Activity = _activity;
			_fragments.Add(fragment);
		}
	}
}
