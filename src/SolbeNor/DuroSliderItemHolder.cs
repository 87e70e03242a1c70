/*
 * Holds the icon, title and layout views of one slider row, looked up by the same IDs in every row
 * layout. When a listener is given, clicks on the layout report the holder's position at click
 * time.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace SolbeNor
{
	public class DuroSliderItemHolder : RecyclerView.ViewHolder
	{
		public ImageView Icon;
		public TextView Title;
		public ViewGroup Layout;

		private Action<int> _listener;

		/// <summary>
		/// This form registers no click handler.
		/// </summary>
		public DuroSliderItemHolder (View v) : base (v) {
			Init (v);
		}


		// the itemClick Event has been cancelled by Google
		// https://developer.android.com/reference/android/support/v7/widget/RecyclerView.OnItemTouchListener.html
		public DuroSliderItemHolder (View v, Action<int> listener) : base (v) {
			Init (v);

			_listener = listener;
			// Clicks are taken from the inner layout, so the fragSliderLayout ID must be present
			// in the inflated view.
			Layout.Click += HandleClick; 
		}

		private void Init(View v) {
			Icon = v.FindViewById<ImageView> (Resource.Id.fragSliderItemIcon);
			Title = v.FindViewById<TextView> (Resource.Id.fragSliderItemTitle);
			Layout = v.FindViewById<RelativeLayout> (Resource.Id.fragSliderLayout);
		}

		void HandleClick (object sender, EventArgs e)
		{
			_listener (this.Position);
		}

		protected override void Dispose (bool disposing) 
		{
			// The handler is removed only while the Java side of Layout still exists.
			if (Layout != null && Layout.Handle != IntPtr.Zero)
				Layout.Click -= HandleClick; 
			
			base.Dispose (disposing);
		}

	}
}
