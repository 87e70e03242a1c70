/*
 * Shows the base alert with a message and a titled text field filled with a starting text, and on
 * the positive button sends the edited text through a TextInputDialogReceiver. The field title and
 * starting text are stored in Arguments beside the base settings.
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
	public class TextInputDialogFragment : BaseDialogFragment
	{
		public const string ActionTextInput = "textinput";
		public const string ParamText = "text";

		public delegate void TextInput(string text);

		private string _inputTextTitle;
		private string _inputText;
		private EditText _edit;

		public TextInputDialogFragment():base()
		{
		}

		public TextInputDialogFragment (
			AlertKind ak, 
			AlertButtonKind abk, 
			string inputTextTitle,
			string inputText,
			string htmlMsg = null, 
			string btnPText = null, 
			string btnNText = null, 
			string title = null, 
			Action posButton = null, 
			Action negButton = null, 
			Action cancel = null,
			TextInput textInput = null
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
			_inputTextTitle = inputTextTitle;
			_inputText = inputText;

			// Replaces the base receiver, and its "receiver" entry in Arguments, with a
			// TextInputDialogReceiver that holds the textInput callback.
			receiver = new TextInputDialogReceiver (posButton, negButton, cancel, textInput);
			if (Arguments == null) 
			{
				Arguments = new Bundle ();
			}
			Arguments.PutParcelable ("receiver", receiver);
			Arguments.PutString ("inputTextTitle", _inputTextTitle);
			Arguments.PutString ("inputText", _inputText);
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			_inputText = Arguments.GetString ("inputText");
			_inputTextTitle = Arguments.GetString ("inputTextTitle");
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			AlertDialog.Builder builder = base.GetAlertBuilder ();

			// The slider layout is reused; in this dialog llInputText is the section made visible.
			View v = Activity.LayoutInflater.Inflate (Resource.Layout.AlertSliderText, null);
			TextView tvMsg = v.FindViewById<TextView> (Resource.Id.tvMessage);
			SetMessage (tvMsg);

			LinearLayout ll = v.FindViewById<LinearLayout> (Resource.Id.llInputText);
			ll.Visibility = ViewStates.Visible;
			TextView tvInputText = v.FindViewById<TextView> (Resource.Id.tvInputTitle);
			tvInputText.Text = _inputTextTitle;

			_edit = v.FindViewById<EditText> (Resource.Id.etInput);
			_edit.Text = _inputText;
			// Puts the cursor after the starting text, so typing adds to its end.
			_edit.SetSelection (_edit.Text.Length);

			builder.SetView (v);


			return builder.Create ();
		}

		protected override void PosButtonHandler(object s, DialogClickEventArgs e)
		{
			// Two results go out in order: the plain pos action, then the text-input action with
			// ParamText holding the field's text at the moment of the click.
			base.PosButtonHandler (s, e);

			var intent = new Intent ();
			intent.PutExtra (Action, ActionTextInput);
			intent.PutExtra (ParamText, _edit.Text);
			receiver.Send (Result.Ok, intent.Extras);
		}
	}
}
