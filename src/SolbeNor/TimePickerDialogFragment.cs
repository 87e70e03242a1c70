/*
 * Shows a 24-hour TimePickerDialog with the base header and button labels, starting at a given
 * time of day, and sends the picked time as TimeSpan ticks. The positive button reads the picker's
 * current hour and minute when it can find the picker, and otherwise uses the last time kept in
 * _time.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Telladex.Core;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;

namespace SolbeNor
{
	public class TimePickerDialogFragment : BaseDialogFragment
	{
		public const string ActionTimePicker = "timepicker";
		public const string ParamTime = "time";

		public delegate void PickedTime(TimeSpan t);

		private TimeSpan _time;
		private TimePicker _picker;

		public TimePickerDialogFragment():base()
		{
		}

		public TimePickerDialogFragment (
			AlertKind ak, 
			AlertButtonKind abk, 
			TimeSpan time,
			string htmlMsg = null, 
			string btnPText = null,
			string btnNText = null,
			string title = null,
			Action posButton = null,
			Action negButton = null,
			Action cancel = null,
			PickedTime picked = null
		) : 
			base(
				ak,
				abk,
				htmlMsg, 
				btnPText, 
				btnNText, 
				title, 
				posButton, 
				negButton, 
				cancel
		)
		{
			_time = time;

			this.receiver = new TimePickerDialogReceiver (posButton, negButton, cancel, picked);
			if (Arguments == null) 
			{
				Arguments = new Bundle ();
			}
			Arguments.PutParcelable ("receiver", this.receiver);
			// Stored as ticks under ParamTime; OnCreate rebuilds the TimeSpan from them, or uses 0
			// ticks (midnight) if the entry is missing.
			Arguments.PutLong (ParamTime, _time.Ticks);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			_time = new TimeSpan (Arguments.GetLong (ParamTime, 0));
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// Only the Hours and Minutes components are used, so seconds are dropped and a span of
			// 1 day 2 hours starts the picker at 02:00.
			TimePickerDialog builder = new TimePickerDialog (Activity, (s, e) => _time = new TimeSpan(e.HourOfDay, e.Minute, 0), _time.Hours, _time.Minutes, true);

			builder.SetCustomTitle (AlertTitle);

			// SetButton and SetButton2 set the positive and negative buttons, putting the base
			// labels and handlers in place of the picker's own.
			builder.SetButton (btnPosText, PosButtonHandler);
			builder.SetButton2 (btnNegText, NegButtonHandler);
			return builder;
		}

		protected override void PosButtonHandler(object s, DialogClickEventArgs e)
		{
			base.PosButtonHandler (s, e);

			_picker = Dialog.FindViewById<TimePicker> (Resources.GetIdentifier ("android:id/timePicker", null, null));
			if (_picker != null) 
			{
				// Seconds are always zero: picking 7:30 gives a TimeSpan of 7 hours 30 minutes.
				_time = new TimeSpan (_picker.CurrentHour.IntValue (), _picker.CurrentMinute.IntValue (), 0);
			}

			var intent = new Intent ();
			intent.PutExtra (Action, ActionTimePicker);
			intent.PutExtra (ParamTime, _time.Ticks);
			receiver.Send (Result.Ok, intent.Extras);
		}
	}
}
