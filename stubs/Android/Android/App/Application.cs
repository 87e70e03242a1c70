// Stand-in for android.app.Application: the app process's own context.
using Android.Content;

namespace Android.App
{
	public class Application : ContextWrapper
	{
		static Context _context;

		/// <summary>The application context; the process has one from its first use.</summary>
		public static Context Context
		{
			get
			{
				if (_context == null)
					_context = new Application();
				return _context;
			}
			internal set { _context = value; }
		}
	}
}
