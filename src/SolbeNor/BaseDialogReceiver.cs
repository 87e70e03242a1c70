/*
 * Turns the action string in each result bundle into a call to the matching positive, negative or
 * cancel callback; as a ResultReceiver it can be stored in a fragment's Arguments.
 */
using System;
using Android.Content;
using Android.OS;

namespace SolbeNor
{
	public class BaseDialogReceiver : ResultReceiver
	{
		private Action _posButtonClickedHandler;
		private Action _negButtonClickedHandler;
		private Action _dialogCanceledHandler;

		/// <summary>
		/// The Handler binds to the looper of the constructing thread, so results are delivered on
		/// that thread.
		/// </summary>
		public BaseDialogReceiver(Action pos, Action neg, Action cancel) : base(new Handler())
		{
			_posButtonClickedHandler = pos;
			_negButtonClickedHandler = neg;
			_dialogCanceledHandler = cancel;
		}

		protected override void OnReceiveResult (int resultCode, Bundle resultData)
		{
			base.OnReceiveResult (resultCode, resultData);

			// Actions with no case here fall to default and are ignored, which leaves them to
			// subclasses such as ListDialogReceiver.
			switch (resultData.GetString (BaseDialogFragment.Action)) 
			{
			case BaseDialogFragment.ActionPosButton:
				if (_posButtonClickedHandler != null) 
				{
					_posButtonClickedHandler ();
				}
				break;
			case BaseDialogFragment.ActionNegButton:
				if (_negButtonClickedHandler != null) 
				{
					_negButtonClickedHandler ();
				}
				break;
			case BaseDialogFragment.ActionCanceled:
				if (_dialogCanceledHandler != null) 
				{
					_dialogCanceledHandler ();
				}
				break;
			default:
				break;
			}
		}
	}
}
