// Stand-in for the android.widget layouts the app uses: RelativeLayout, LinearLayout, FrameLayout, ScrollView.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class FrameLayout : ViewGroup
	{
		/// <summary>
		/// This stub has no FrameLayout constructor taking only a Context, which Android's
		/// FrameLayout has.
		/// </summary>
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class ScrollView : ViewGroup
	{
		public ScrollView(Context context) : base(context)
		{
		}

		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}
}
