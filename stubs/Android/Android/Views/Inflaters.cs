// Stand-in for android.view.LayoutInflater, MenuInflater and the menu interfaces.
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
	/// <summary>Builds views from layout resources. No layout resources are loaded on this machine yet.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context _context;

		LayoutInflater(Context context)
		{
			_context = context;
		}

		public static LayoutInflater From(Context context)
		{
			return new LayoutInflater(context);
		}

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " (layout)");
		}
	}

	/// <summary>Fills menus from menu resources. No menu resources are loaded on this machine yet.</summary>
	public class MenuInflater : Java.Lang.Object
	{
		readonly Context _context;

		public MenuInflater(Context context)
		{
			_context = context;
		}

		public void Inflate(int menuRes, IMenu menu)
		{
			throw new Resources.NotFoundException("Resource ID #0x" + menuRes.ToString("x") + " (menu)");
		}
	}

	public interface IMenu : Android.Runtime.IJavaObject
	{
		IMenuItem FindItem(int id);
	}

	public interface IMenuItem : Android.Runtime.IJavaObject
	{
		int ItemId { get; }
		IMenuItem SetVisible(bool visible);
		IMenuItem SetTitle(string title);
		IMenuItem SetIcon(int iconRes);
	}
}
