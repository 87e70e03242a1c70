// Stand-in for the engine behind both FragmentManagers (android.app and the support library): the added fragments, their states, views and containers.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.App
{
	/// <summary>What the manager keeps about one added fragment.</summary>
	internal sealed class FragmentRecord
	{
		public FragmentStore Store;
		public string Tag;
		public int ContainerId;
		/// <summary>A container given directly (a ViewPager's page), else the view with ContainerId.</summary>
		public ViewGroup Container;
		public bool InLayout;
		/// <summary>A restored layout fragment whose view waits for its tag to be inflated again.</summary>
		public bool AwaitingInflate;
		public XmlAttributes LayoutAttributes;
		public int State;
		/// <summary>OnCreate ran and OnDestroy not since (a retained fragment keeps this over a recreation).</summary>
		public bool Created;
	}

	/// <summary>The calls the manager makes on a fragment of either library.</summary>
	internal interface IFragmentPeer
	{
		FragmentRecord Record { get; set; }
		bool Retained { get; }
		Bundle Arguments { get; set; }
		View View { get; set; }
		void Attach(Activity activity, Java.Lang.Object manager);
		void Detach();
		void PerformCreate();
		View PerformCreateView(LayoutInflater inflater, ViewGroup container);
		void PerformViewCreated(View view);
		void PerformActivityCreated();
		void PerformStart();
		void PerformResume();
		void PerformPause();
		void PerformStop();
		void PerformDestroyView();
		void PerformDestroy();
	}

	/// <summary>
	/// The fragments of one manager, moved through their states with their activity's:
	/// created (OnCreate; a layout fragment makes its view at once), activity created (the view
	/// put into its container, OnActivityCreated), started, resumed; and back down (pause, stop,
	/// view destroyed, OnDestroy, which a retained fragment skips when its activity is recreated).
	/// </summary>
	internal sealed class FragmentStore
	{
		public const int Initializing = 0;
		public const int Created = 1;
		public const int ActivityCreated = 2;
		public const int Started = 3;
		public const int Resumed = 4;

		readonly Activity _activity;
		readonly Java.Lang.Object _manager;
		readonly List<IFragmentPeer> _added = new List<IFragmentPeer>();
		int _state;

		public FragmentStore(Activity activity, Java.Lang.Object manager)
		{
			_activity = activity;
			_manager = manager;
			_state = activity.FragmentLevel;
			activity.FragmentStores.Add(this);
		}

		public Activity Activity { get { return _activity; } }

		/// <summary>True for the support library's manager.</summary>
		public bool IsSupport { get { return !(_manager is FragmentManager); } }

		/// <summary>The fragments in the order they were added.</summary>
		public IReadOnlyList<IFragmentPeer> Added { get { return _added; } }

		public IFragmentPeer FindByTag(string tag)
		{
			return _added.FindLast(f => f.Record.Tag == tag);
		}

		/// <summary>Adds the fragment (taking it from a manager it was left in) and brings it to the manager's state.</summary>
		public void Add(IFragmentPeer f, string tag, int containerId, ViewGroup container = null, XmlAttributes layoutAttributes = null)
		{
			if (f.Record != null && f.Record.Store != null)
				f.Record.Store.Remove(f);
			var r = f.Record = new FragmentRecord
			{
				Store = this,
				Tag = tag,
				ContainerId = containerId,
				Container = container,
				InLayout = layoutAttributes != null,
				LayoutAttributes = layoutAttributes,
			};
			f.Attach(_activity, _manager);
			_added.Add(f);
			MoveToState(f, _state, false);
		}

		/// <summary>Takes the fragment down to nothing (a retained one too) and detaches it.</summary>
		public void Remove(IFragmentPeer f)
		{
			if (!_added.Remove(f))
				return;
			MoveToState(f, Initializing, false);
			f.Record.Store = null;
			f.Detach();
		}

		/// <summary>Moves every fragment to the activity's new state.</summary>
		public void Dispatch(int state, bool keepRetained)
		{
			_state = state;
			foreach (var f in _added.ToArray())
				if (f.Record.Store == this)
					MoveToState(f, state, keepRetained);
		}

		void MoveToState(IFragmentPeer f, int target, bool keepRetained)
		{
			var r = f.Record;
			while (r.State < target)
			{
				switch (r.State)
				{
					case Initializing:
						if (!r.Created)
						{
							r.Created = true;
							f.PerformCreate();
						}
						r.State = Created;
						if (r.InLayout && !r.AwaitingInflate)
							CreateView(f);
						break;
					case Created:
						if (!r.InLayout)
							CreateView(f);
						r.State = ActivityCreated;
						f.PerformActivityCreated();
						break;
					case ActivityCreated:
						r.State = Started;
						f.PerformStart();
						break;
					case Started:
						r.State = Resumed;
						f.PerformResume();
						break;
				}
			}
			while (r.State > target)
			{
				switch (r.State)
				{
					case Resumed:
						r.State = Started;
						f.PerformPause();
						break;
					case Started:
						r.State = ActivityCreated;
						f.PerformStop();
						break;
					case ActivityCreated:
						r.State = Created;
						DestroyView(f);
						break;
					case Created:
						r.State = Initializing;
						if (!(keepRetained && f.Retained))
						{
							r.Created = false;
							f.PerformDestroy();
						}
						break;
				}
			}
		}

		void CreateView(IFragmentPeer f)
		{
			var r = f.Record;
			var container = r.Container ?? (r.ContainerId != 0 ? _activity.FindViewById(r.ContainerId) as ViewGroup : null);
			if (r.ContainerId != 0 && container == null)
				throw new Java.Lang.RuntimeException("No view found for id 0x" + r.ContainerId.ToString("x") + " for fragment " + f);
			var view = f.PerformCreateView(LayoutInflater.From(_activity), container);
			f.View = view;
			if (view == null)
				return;
			if (r.LayoutAttributes != null)
				view.LayoutAttributes = r.LayoutAttributes;
			if (!r.InLayout && container != null)
				container.AddView(view);
			f.PerformViewCreated(view);
		}

		void DestroyView(IFragmentPeer f)
		{
			f.PerformDestroyView();
			var view = f.View;
			view?.Parent?.RemoveView(view);
			f.View = null;
		}

		/// <summary>
		/// A &lt;fragment&gt; element of a layout: the fragment with its tag (one restored after a
		/// recreation, or a new one of its class) makes its view, which takes the element's place.
		/// </summary>
		public View Inflate(Type type, XmlAttributes attrs, ViewGroup parent)
		{
			string tag = attrs["tag"];
			int id = attrs.Reference("id");
			var f = _added.Find(x => x.Record.InLayout && ((tag != null && x.Record.Tag == tag) || (id != 0 && x.Record.ContainerId == id)));
			if (f == null)
			{
				f = (IFragmentPeer)System.Activator.CreateInstance(type);
				Add(f, tag, id, null, attrs);
			}
			else
			{
				f.Record.AwaitingInflate = false;
				f.Record.LayoutAttributes = attrs;
				if (f.Record.State >= Created && f.View == null)
					CreateView(f);
			}
			if (f.View == null)
				throw new Java.Lang.IllegalStateException("Fragment " + type.FullName + " did not create a view.");
			return f.View;
		}

		/// <summary>What a recreated activity's manager gets back: retained fragments themselves, others anew from their class and arguments.</summary>
		public List<KeyValuePair<IFragmentPeer, FragmentRecord>> SaveForRecreation()
		{
			var saved = new List<KeyValuePair<IFragmentPeer, FragmentRecord>>();
			foreach (var f in _added)
			{
				var r = f.Record;
				IFragmentPeer g = f;
				if (!f.Retained)
				{
					g = (IFragmentPeer)System.Activator.CreateInstance(f.GetType());
					g.Arguments = f.Arguments;
				}
				var record = new FragmentRecord { Tag = r.Tag, ContainerId = r.ContainerId, InLayout = r.InLayout, AwaitingInflate = r.InLayout, Created = f.Retained && r.Created };
				saved.Add(new KeyValuePair<IFragmentPeer, FragmentRecord>(g, record));
			}
			return saved;
		}

		public void Restore(List<KeyValuePair<IFragmentPeer, FragmentRecord>> saved)
		{
			foreach (var pair in saved)
			{
				var f = pair.Key;
				f.Record = pair.Value;
				f.Record.Store = this;
				f.Attach(_activity, _manager);
				_added.Add(f);
				MoveToState(f, _state, false);
			}
		}
	}
}
