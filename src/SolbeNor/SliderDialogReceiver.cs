/*
 * Forwards a number chosen in a slider dialog to a typed callback, after the base receiver has
 * processed the same result.
 */
using System;

namespace SolbeNor {
    public class SliderDialogReceiver : BaseDialogReceiver {
        private SliderDialogFragment.ChosenNum _numHandler;

        public SliderDialogReceiver (Action pos, Action neg, Action cancel, SliderDialogFragment.ChosenNum num) : base (pos, neg, cancel) {
            _numHandler = num;
        }

        protected override void OnReceiveResult (int resultCode, Android.OS.Bundle resultData) {
            base.OnReceiveResult (resultCode, resultData);
            if (_numHandler != null) {
                // Only results tagged with the slider action carry a number, so button or cancel
                // results leave the callback untouched.
                if (resultData.GetString (BaseDialogFragment.Action) == SliderDialogFragment.ActionSlider) {
                    _numHandler (resultData.GetInt (SliderDialogFragment.ParamNum));
                }
            }
        }
    }
}
