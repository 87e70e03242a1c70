// Stand-in for android.webkit.WebView: a view showing an HTML page.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebView : ViewGroup
	{
		public WebView(Context context) : base(context)
		{
		}

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		/// <summary>The page loaded last, with its MIME type and encoding.</summary>
		public string Data { get; private set; }
		public string MimeType { get; private set; }
		public string Encoding { get; private set; }

		public void LoadData(string data, string mimeType, string encoding)
		{
			Data = data;
			MimeType = mimeType;
			Encoding = encoding;
		}
	}
}
