// Stand-in for android.os.Handler: the thread that ResultReceiver results are delivered on.
namespace Android.OS
{
	public class Handler : Java.Lang.Object
	{
	}
}
