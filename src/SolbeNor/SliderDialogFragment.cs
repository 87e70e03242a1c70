/*
 * Shows the base alert with a message, a SeekBar over a whole-number range from min to max, and a
 * label that shows the current value and its suffix. The range and the value are stored in
 * Arguments. The SeekBar counts from zero, so every read and write is shifted by _min. Moving the
 * slider reports each value through the changed callback. The positive button sends the final
 * value after the usual positive action.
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
using Telladex.Core.I18n;

namespace SolbeNor
{
	public class SliderDialogFragment : BaseDialogFragment
	{
		public const string ActionSlider = "slider";
		public const string ParamNum = "num";
		
		public delegate void ChosenNum(int num);
		public delegate void ChangedNum(int num);

		private int _current;
		private int _min;
		private int _max;
		private string _suffix;
		private TextView _seekbarCurrentNumLabel;
		private SeekBar _sb;

		/// <summary>
		/// Held only in memory: it is not written to Arguments, so a fragment rebuilt through the
		/// parameterless constructor has no changed callback.
		/// </summary>
		private ChangedNum _changed;

		public SliderDialogFragment():base()
		{
		}

		public SliderDialogFragment (
			AlertKind ak, 
			AlertButtonKind abk, 
			int current, 
			string suffix,
			int min,
			int max,
			string htmlMsg = null, 
			string btnPText = null, 
			string btnNText = null, 
			string title = null, 
			Action posButton = null, 
			Action negButton = null, 
			Action cancel = null,
			ChosenNum chosen = null,
			ChangedNum changed = null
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
			_current = current;
			_suffix = suffix;
			_min = min;
			_max = max;
			_changed = changed;

			receiver = new SliderDialogReceiver (posButton, negButton, cancel, chosen);
			if (Arguments == null) 
			{
				Arguments = new Bundle ();
			}
			Arguments.PutParcelable ("receiver", receiver);
			Arguments.PutInt ("current", _current);
			Arguments.PutInt ("max", _max);
			Arguments.PutInt ("min", _min);
			Arguments.PutString ("suffix", _suffix);
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			_suffix = Arguments.GetString ("suffix");
			_current = Arguments.GetInt ("current", 0);
			_max = Arguments.GetInt ("max", 0);
			_min = Arguments.GetInt ("min", 0);
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			AlertDialog.Builder builder = base.GetAlertBuilder ();

			View v = Activity.LayoutInflater.Inflate (Resource.Layout.AlertSliderText, null);
			TextView tvMsg = v.FindViewById<TextView> (Resource.Id.tvMessage);
			SetMessage (tvMsg);

			LinearLayout ll = v.FindViewById<LinearLayout> (Resource.Id.llContainer);
			ll.Visibility = ViewStates.Visible;

			_seekbarCurrentNumLabel = v.FindViewById<TextView> (Resource.Id.tvNumber);
			_seekbarCurrentNumLabel.Text = _current + " " + _suffix;

			_sb = v.FindViewById<SeekBar> (Resource.Id.sb);
			// The SeekBar runs from 0 to max minus min: with min 5, max 20 and current 12 it gets
			// Max 15 and Progress 7.
			_sb.Max = (_max-_min);
			_sb.Progress = _current-_min;
			_sb.ProgressChanged += HandleProgressChanged;

			builder.SetView (v);

			return builder.Create ();
		}

		private void HandleProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
		{
			// Maps back to the real range, so Progress 10 with min 5 gives 15, shown as "15"
			// followed by the suffix.
			_current = e.Progress + _min;
			_seekbarCurrentNumLabel.Text = _current + " " + _suffix;

			if (_changed != null)
			{
				_changed (_current);
			}
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();

			// Unhooks the handler subscribed in OnCreateDialog.
			_sb.ProgressChanged -= HandleProgressChanged;
		}

		protected override void PosButtonHandler(object s, DialogClickEventArgs e)
		{
			// The receiver gets two results in order: the plain pos action from the base, then the
			// slider action with ParamNum holding _current.
			base.PosButtonHandler (s, e);

			var intent = new Intent ();
			intent.PutExtra (Action, ActionSlider);
			intent.PutExtra (ParamNum, _current);
			receiver.Send (Result.Ok, intent.Extras);
		}
	}
}
