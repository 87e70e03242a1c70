/*
 * A RecyclerView that snaps to element boundaries after a scroll the user started, treating each
 * element as square by using the view height as its width. The nested ScrollListener, once
 * attached to this view, sums horizontal scroll offsets. When scrolling goes idle after a touch,
 * it scrolls by the remainder to the nearest boundary.
 */
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.App;
using Android.Support.V4.View;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Runtime;
using Telladex.Core;

namespace SolbeNor
{
	public class DuroSliderRecyclerView : RecyclerView
	{
		Context _context;

		internal class ScrollListener : RecyclerView.OnScrollListener
		{
			public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
			{
				base.OnScrollStateChanged (recyclerView, newState);

				DuroSliderRecyclerView s = recyclerView as DuroSliderRecyclerView;

				// State 0 is idle. Clearing _touched first keeps the correcting scroll from
				// snapping again when it goes idle.
				if (newState == 0 && s._touched) 
				{
					s._touched = false;

					// always upper border
					float diffElementCenter = _absoluteX - s._sliderElementWidthHalf;
					// Snap points lie at half a width plus whole widths. With width 200, an offset
					// of 350 gives 250 % 200 = 50 and scrolls back 50; an offset of 480 gives 180
					// and scrolls forward 20, to 500.
					float relDiff = diffElementCenter % s._sliderElementWidth;

					if (relDiff <= s._sliderElementWidthHalf)
					{
						DebugPrinter.WriteLine ("diff: " + relDiff + ", _absoluteX:" + _absoluteX + "scroll by:" + (-relDiff));
						s.SmoothScrollBy ((int)(-relDiff), 0);
					} 
					else 
					{	 
						DebugPrinter.WriteLine ("diff: " + relDiff + ", _absoluteX:" + _absoluteX + "scroll by:" + (s._sliderElementWidth - relDiff));
						s.SmoothScrollBy ((int)(s._sliderElementWidth - relDiff), 0);
					}
				}
			}

			// is being called before OnScrolledStateChanged I think
			public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
			{
				// Sums every dx, including those of the snapping scrolls, so the offset follows
				// the real position.
				_absoluteX += dx;

				base.OnScrolled (recyclerView, dx, dy);
			}

			int _ax;

			int _absoluteX
			{
				get { return _ax; }
				set {

					DebugPrinter.WriteLine ("dx: " + (value - _ax) + ", _absoluteX:" + _absoluteX);

					_ax = value; 
				}
			}
		}

		bool _touched;
		int _sliderElementWidth;
		float _sliderElementWidthHalf;

		public DuroSliderRecyclerView (Context context) : base (context) { Initialize (context); }
		public DuroSliderRecyclerView (Context context, IAttributeSet attrs) : base (context, attrs) { Initialize (context); }
		public DuroSliderRecyclerView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { Initialize (context); }

		public override bool OnTouchEvent (MotionEvent e)
		{
			// Any touch event marks the next idle state as one that should snap.
			_touched = true;

			return base.OnTouchEvent (e);
		}

		private void Initialize(Context context) {
			_context = context;
		}

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged (w, h, oldw, oldh);
			
			// The element width is taken from the height, so elements are assumed to be square.
			_sliderElementWidth = h;
			_sliderElementWidthHalf = ((float)_sliderElementWidth / 2);		
		}
	}
}
