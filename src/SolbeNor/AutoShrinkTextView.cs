/*
 * Shrinks a TextView's font until every word, split at spaces and hyphens, fits the view width.
 * Each size change and text change calls AutoShrink. AutoShrink first restores the size captured
 * at construction, so text that gets shorter can grow back.
 */
using System;
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Runtime;
using Java.Lang;
using Android.App;

namespace SolbeNor
{
	public class AutoShrinkTextView : TextView
	{
		float _originalTextSize;

		public AutoShrinkTextView (Context context) : base (context) { Initialize (); }
		public AutoShrinkTextView (Context context, IAttributeSet attrs) : base (context, attrs) { Initialize (); }
		public AutoShrinkTextView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { Initialize (); }
		public AutoShrinkTextView (Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base (context, attrs, defStyle, defStyleRes) { Initialize (); }
		public AutoShrinkTextView (IntPtr i, JniHandleOwnership h) : base (i, h) { Initialize (); }

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged (w, h, oldw, oldh);

			AutoShrink (w);
		}

		protected override void OnTextChanged (ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
			base.OnTextChanged (text, start, lengthBefore, lengthAfter);

			AutoShrink (Width);
		}

		private void Initialize() {
			// scale independent text size
			_originalTextSize = TextSize / Application.Context.ApplicationContext.Resources.DisplayMetrics.ScaledDensity;
		}


		private void AutoShrink(int w) {
			if (w > 0) {
				string[] words = Text.Split(' ', '-');

				if (words != null) {

					TextSize = _originalTextSize;

					foreach (string word in words) {						
						float pxTextWidth = Paint.MeasureText (word);
						
						if (pxTextWidth > w) {	
							// Scales by width over word width with a 5% margin and converts back
							// from pixels: 40 px, word 300 px, width 200 px, density 2 gives
							// 40/300*200*0.95/2 = 12.67. Later words are measured at the reduced
							// size.
							TextSize = TextSize / pxTextWidth * w * 0.95f / Application.Context.ApplicationContext.Resources.DisplayMetrics.ScaledDensity;
						}
					}
						
					Invalidate ();
				}

			}
		}
	}
}
