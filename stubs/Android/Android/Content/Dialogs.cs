// Stand-in for android.content.DialogInterface and its click event.
using System;

namespace Android.Content
{
	public interface IDialogInterface : Android.Runtime.IJavaObject
	{
		void Dismiss();
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		/// <summary>The button (negative constant) or list position that was clicked.</summary>
		public int Which { get; }
	}
}
