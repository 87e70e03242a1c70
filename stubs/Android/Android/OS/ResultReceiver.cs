// Stand-in for android.os.ResultReceiver: a callback that dialogs send their result to.
using Android.App;

namespace Android.OS
{
	public class ResultReceiver : Java.Lang.Object, IParcelable
	{
		readonly Handler _handler;

		public ResultReceiver(Handler handler)
		{
			_handler = handler;
		}

		public void Send(Result resultCode, Bundle resultData)
		{
			MainThread.Post(() => OnReceiveResult((int)resultCode, resultData));
		}

		protected virtual void OnReceiveResult(int resultCode, Bundle resultData)
		{
		}
	}
}
