/*
 * Converts a time picked in a dialog into a TimeSpan and hands it to a typed callback, after the
 * base receiver has processed the same result.
 */
using System;

namespace SolbeNor {
    public class TimePickerDialogReceiver : BaseDialogReceiver {
        private TimePickerDialogFragment.PickedTime _timeHandler;

        public TimePickerDialogReceiver (Action pos, Action neg, Action cancel, TimePickerDialogFragment.PickedTime picked) : base (pos, neg, cancel) {
            _timeHandler = picked;
        }

        protected override void OnReceiveResult (int resultCode, Android.OS.Bundle resultData) {
            base.OnReceiveResult (resultCode, resultData);
            if (_timeHandler != null) {
                if (resultData.GetString (BaseDialogFragment.Action) == TimePickerDialogFragment.ActionTimePicker) {
                    // The stored long is read as ticks of 100 nanoseconds, so a value of
                    // 36,000,000,000 becomes one hour.
                    _timeHandler (new System.TimeSpan (resultData.GetLong (TimePickerDialogFragment.ParamTime)));
                }
            }
        }
    }
}
