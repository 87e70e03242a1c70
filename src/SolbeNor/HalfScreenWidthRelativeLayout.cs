/*
 * Forces the measured width to exactly half of the visible frame's X size and passes the height
 * spec through unchanged; a frame 1080 px wide gives 540 px.
 */
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.App;
using Android.Views;
using Android.Runtime;

namespace SolbeNor
{
	public class HalfScreenWidthRelativeLayout : RelativeLayout
	{
		Activity _hostActivity;

		public HalfScreenWidthRelativeLayout (Context context) : base (context) { Initialize (context); }
		public HalfScreenWidthRelativeLayout (Context context, IAttributeSet attrs) : base (context, attrs) { Initialize (context); }
		public HalfScreenWidthRelativeLayout (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { Initialize (context); }

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int half = Utils.VisibleFrame (_hostActivity).X / 2;

			base.OnMeasure(MeasureSpec.MakeMeasureSpec (half,MeasureSpecMode.Exactly), heightMeasureSpec);
		}


		private void Initialize(Context c) {
			// The cast throws when the layout is inflated with a context that is not an Activity.
			_hostActivity = (Activity)c;
		}
	}
}
