using Android.Content;
using Android.Util;
using Android.Webkit;

namespace SolbeNor
{
	/// <summary>
	/// Web view on the cook process screen that shows the SVG animations.
	/// </summary>
	public class CookThermometerWebView : WebView
	{
		public CookThermometerWebView(Context context) : base(context) { }
		public CookThermometerWebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public CookThermometerWebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		/// <summary>
		/// The view's height in the pixels of the loaded page, which are density independent. For
		/// example 900 px on a screen of density 3 gives 300.
		/// </summary>
		public int AbsoluteHeight
		{
			get { return (int)(Height / Resources.DisplayMetrics.Density); }
		}
	}
}
