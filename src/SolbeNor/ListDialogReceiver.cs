/*
 * Adds the list-choice callback to the button and cancel callbacks of the base receiver.
 */
using System;
using Android.Content;
using Android.OS;

namespace SolbeNor
{
	public class ListDialogReceiver : BaseDialogReceiver
	{
		private ListDialogFragment.ChosenListItem _chosenHandler;

		public ListDialogReceiver(Action pos, Action neg, Action cancel, ListDialogFragment.ChosenListItem chosen) : base(pos, neg, cancel) 
		{
			_chosenHandler = chosen;
		}

		protected override void OnReceiveResult (int resultCode, Bundle resultData)
		{
			base.OnReceiveResult (resultCode, resultData);

			// The base call ignores the chosen action, so each result reaches at most one
			// callback; the index is read from ParamIndex.
			if (resultData.GetString (BaseDialogFragment.Action) == ListDialogFragment.ActionChosenItem)
			{
				if (_chosenHandler != null) 
				{
					_chosenHandler (resultData.GetInt (ListDialogFragment.ParamIndex));
				}
			}
		}
	}
}
