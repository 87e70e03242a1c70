// Stand-in for android.os.Parcelable and IBinder/Binder: objects that may be handed to another component.
using Android.Runtime;

namespace Android.OS
{
	public interface IParcelable : IJavaObject
	{
	}

	public interface IBinder : IJavaObject
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
	}
}
