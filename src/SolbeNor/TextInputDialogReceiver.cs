/*
 * Forwards text entered in an input dialog to a typed callback, after the base receiver has
 * processed the same result.
 */
using System;

namespace SolbeNor {
    public class TextInputDialogReceiver : BaseDialogReceiver {
        private TextInputDialogFragment.TextInput _textHandler;

        public TextInputDialogReceiver (Action pos, Action neg, Action cancel, TextInputDialogFragment.TextInput text) : base (pos, neg, cancel) {
            _textHandler = text;
        }

        protected override void OnReceiveResult (int resultCode, Android.OS.Bundle resultData) {
            base.OnReceiveResult (resultCode, resultData);
            if (_textHandler != null) {
                // The callback fires only when the result's action tag is the text-input action;
                // results from any other action are ignored here.
                if (resultData.GetString (BaseDialogFragment.Action) == TextInputDialogFragment.ActionTextInput) {
                    _textHandler (resultData.GetString (TextInputDialogFragment.ParamText));
                }
            }
        }
    }
}
