/*
 * Abstract base for the slider fragments. It inflates the slider layout, lays the RecyclerView out
 * horizontally and toggles its visibility from the slider button. The instance is retained, so
 * CurrentNodeID and the last visibility survive activity recreation while views are rebuilt.
 * Language, new-library and favorites events all end in the subclass's HandleLangChanged, which
 * rebuilds the adapter. Subclasses must call base.OnViewCreated before using RecyclerView or
 * SliderButton.
 */
using System;

using Android.OS;

using Android.Support.V4.App;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Widget;
using Telladex.Models;
using System.Collections.Generic;
using Telladex.Core;

namespace SolbeNor
{
	public abstract class DuroSliderFragment : Android.App.Fragment
	{
		#region protected / public members

		protected LinearLayoutManager LayoutManager;
		protected DuroSliderAdapter DuroSliderAdapter;
		protected RelativeLayout SliderButton;

		/// <summary>
		/// Public because DuroSliderAdapter's constructor reads it.
		/// </summary>
		public RecyclerView RecyclerView;

		#endregion

		#region private members

		/// <summary>
		/// Remembered so that a view recreated on the retained instance starts in the same
		/// visibility.
		/// </summary>
		private ViewStates _sliderVisibility = ViewStates.Gone;

		#endregion

		#region public members

		/// <summary>
		/// -1 means "show the root". DuroSliderAdapter writes the ID of the level it shows here.
		/// </summary>
		public int CurrentNodeID = -1;

		#endregion

		#region contructor

		protected DuroSliderFragment ()
		{
		}

		#endregion

		#region implementation

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Keeps this object, and so its fields, across configuration changes; only the views
			// are recreated.
			RetainInstance = true;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate (Resource.Layout.FragSlider, container, false);
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);

			RecyclerView = view.FindViewById<RecyclerView> (Resource.Id.fragSliderRecyclerView);
			LayoutManager = new LinearLayoutManager (Activity);
			LayoutManager.Orientation = (int)Android.Widget.Orientation.Horizontal;
			RecyclerView.SetLayoutManager(LayoutManager);

			SliderButton = view.FindViewById<RelativeLayout> (Resource.Id.sliderButton);
			// A fresh SliderButton is found for each new view, so this handler is attached to each
			// new button.
			SliderButton.Touch += HandleTouch;

			// These subscriptions are made in OnViewCreated but removed only in OnDestroy, and a
			// view recreated on this retained fragment comes here again, so each handler is
			// removed before it is added.
			Telladex.DataAccess.TelladexRepository.Instance.Language.SettingChanged -= HandleLangChanged;
			Telladex.DataAccess.TelladexRepository.Instance.Language.SettingChanged += HandleLangChanged;
			Telladex.Core.DuroLib.Instance.DownloadedNewDuroLib -= DuroLib_Instance_DownloadedNewDuroLib;
			Telladex.Core.DuroLib.Instance.DownloadedNewDuroLib += DuroLib_Instance_DownloadedNewDuroLib;
			Telladex.DataAccess.TelladexRepository.Instance.DuroLibFavoritesChanged -= TelladexRepository_Instance_DuroLibFavoritesChanged;
			Telladex.DataAccess.TelladexRepository.Instance.DuroLibFavoritesChanged += TelladexRepository_Instance_DuroLibFavoritesChanged;

			RecyclerView.Visibility = _sliderVisibility;
		}

		void TelladexRepository_Instance_DuroLibFavoritesChanged (object sender, EventArgs e)
		{
			// Skipped while the fragment has no Activity. A default KeyValuePair is passed because
			// only the sender and the call matter to the rebuild.
			if (Activity != null)
				Activity.RunOnUiThread (() => HandleLangChanged (sender, new KeyValuePair<string, string>()));
		}

		void DuroLib_Instance_DownloadedNewDuroLib (object sender)
		{
			if (Activity != null)
				Activity.RunOnUiThread (() => HandleLangChanged (sender, new KeyValuePair<string, string>()));
		}

		private void HandleTouch (object sender, View.TouchEventArgs e)
		{
			// Only Up and Outside toggle the slider; Down and Move are ignored.
			switch (e.Event.Action)
			{
				case MotionEventActions.Outside:
				case MotionEventActions.Up:
					HandleClick (null, null);
					break;
			}
		}

		public void HandleClick(object sender, EventArgs e)
		{
			if (RecyclerView.Visibility == ViewStates.Gone)
				{
				SliderVisibility (ViewStates.Visible);
				// Opening starts at position 1, the first entry after the start padder.
				RecyclerView.SmoothScrollToPosition(1);
			} 
			else 
			{
				SliderVisibility (ViewStates.Gone);
			}
		}

		public void SliderVisibility(ViewStates vs)
		{
			RecyclerView.Visibility = vs;
			// Keeps the field in step with the view so that the state is restored at view
			// recreation.
			_sliderVisibility = vs;
		}
			
		public override void OnDestroy ()
		{
			base.OnDestroy ();

			// On a retained fragment this runs only on final destruction, not on each rotation.
			SliderButton.Touch -= HandleTouch;
			Telladex.DataAccess.TelladexRepository.Instance.Language.SettingChanged -= HandleLangChanged;
			Telladex.Core.DuroLib.Instance.DownloadedNewDuroLib -= DuroLib_Instance_DownloadedNewDuroLib;
			Telladex.DataAccess.TelladexRepository.Instance.DuroLibFavoritesChanged -= TelladexRepository_Instance_DuroLibFavoritesChanged;
		}

		/// <summary>
		/// Implementations must rebuild the slider content for the current data.
		/// </summary>
		protected abstract void HandleLangChanged(object sender, KeyValuePair<string, string> e);

		#endregion
	}

}
