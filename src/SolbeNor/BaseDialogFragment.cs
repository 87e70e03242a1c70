/*
 * Shows an alert dialog with an icon-and-title header, an optional HTML message and up to two
 * buttons, and reports button presses and cancellation through a ResultReceiver. The constructor
 * stores every setting in Arguments, and OnCreate reads them back, so a fragment rebuilt through
 * the empty constructor gets the same state. SetDefaults runs in both places to fill in missing
 * titles and button labels. Subclasses call GetAlertBuilder from their OnCreateDialog and add
 * their own content. Each button or cancel sends a bundle whose "action" entry names the event.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.Helpers;
using Java.Lang;

namespace SolbeNor
{
	public class BaseDialogFragment : DialogFragment
	{
		/// <summary>
		/// Key of the bundle entry that every result sent to the receiver carries; its value is one
		/// of the Action* constants here or in a subclass.
		/// </summary>
		public const string Action = "action";
		public const string ActionPosButton = "pos";
		public const string ActionNegButton = "neg";
		public const string ActionCanceled = "canceled";

		public int ID { get; set; }

		protected AlertKind alertKind;
		protected AlertButtonKind alertButtonKind;
		protected string htmlMessage;
		protected string btnPosText;
		protected string btnNegText;
		protected string title;
		/// <summary>
		/// Gets each result; subclasses replace it with their own receiver type and overwrite the
		/// "receiver" entry in Arguments.
		/// </summary>
		protected ResultReceiver receiver;

		/// <summary>
		/// Kept as a field so the choice also holds when it is made before the Dialog exists;
		/// OnStart copies it onto the dialog.
		/// </summary>
		protected bool disableOutSideDismiss = false;

		public BaseDialogFragment()
		{
		}

		public BaseDialogFragment (AlertKind ak, AlertButtonKind abk, string htmlMsg = null, string btnPText = null, string btnNText = null, string title = null, Action posButton = null, Action negButton = null, Action cancel = null) : base()
		{
			alertKind = ak;
			alertButtonKind = abk;
			htmlMessage = htmlMsg;
			btnPosText = btnPText;
			btnNegText = btnNText;
			this.title = title;
			receiver = new BaseDialogReceiver (posButton, negButton, cancel);

			SetDefaults ();

			// The raw label and title values go into the bundle, not the defaulted ones, so the
			// SetDefaults call in OnCreate derives the same labels again.
			var bundle = new Bundle ();
			bundle.PutInt ("ak", (int)ak);
			bundle.PutInt ("abk", (int)abk);
			bundle.PutString ("htmlMsg", htmlMsg);
			bundle.PutString ("btnPText", btnPText);
			bundle.PutString ("btnNText", btnNText);
			bundle.PutString ("title", title);
			bundle.PutParcelable ("receiver", receiver);
			Arguments = bundle;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Arguments is read without a null check, so the fragment must have been built through
			// the parameterized constructor or been given Arguments some other way.
			alertKind = (AlertKind)Arguments.GetInt ("ak");
			alertButtonKind = (AlertButtonKind)Arguments.GetInt ("abk");
			htmlMessage = Arguments.GetString ("htmlMsg");
			btnPosText = Arguments.GetString ("btnPText");
			btnNegText = Arguments.GetString ("btnNText");
			title = Arguments.GetString ("title");
			receiver = (ResultReceiver)Arguments.GetParcelable ("receiver");

			SetDefaults ();
		}

		public override void OnStart()
		{
			base.OnStart ();

			if (Utils.IsKitKat)
			{
				// The divider is looked up by its framework name at run time; when the theme has
				// no such view the lookup yields null and nothing is recolored.
				int titleDividerId = Dialog.Context.Resources.GetIdentifier("android:id/titleDivider", null, null);
				View titleDivider = Dialog.FindViewById(titleDividerId);
				if (titleDivider != null) titleDivider.SetBackgroundResource (Resource.Color.org_color_normal);
			}

			if (Dialog != null)
			{
				// Applies a DisableOutSideDismiss or EnableOutSideDismiss call that was made
				// before the dialog was created.
				Dialog.SetCanceledOnTouchOutside (!disableOutSideDismiss);
			}
		}

		public override void Show (FragmentManager manager, string tag)
		{
			// An IllegalStateException from the fragment manager is caught, so the call returns
			// with only a debug line written and no dialog shown.
			try
			{
				base.Show (manager, tag);
			}
			catch (IllegalStateException )
			{
				DebugPrinter.WriteLine ("tried to show dialog after hosting activity was destroyed, todo!");
			}
		}

		public void DisableOutSideDismiss()
		{
			disableOutSideDismiss = true;

			if (Dialog != null)
			{
				Dialog.SetCanceledOnTouchOutside (false);
			}
		}

		public void EnableOutSideDismiss()
		{
			disableOutSideDismiss = false;

			if (Dialog != null)
			{
				Dialog.SetCanceledOnTouchOutside (true);
			}
		}

		protected void SetMessage(TextView tv)
		{
			// A null or empty message sets the view to Gone, so it takes no space in the layout.
			if (string.IsNullOrEmpty (htmlMessage))
			{
				tv.Visibility = ViewStates.Gone;
			} 
			else 
			{
				tv.TextFormatted = Html.FromHtml(htmlMessage);
			}
		}

		protected AlertDialog.Builder GetAlertBuilder ()
		{
			// Labels come from SetDefaults: with AlertButtonKind.NONE both are null, and with OK
			// or CANCEL the other label stays as it was passed in.
			AlertDialog.Builder builder = new AlertDialog.Builder (Activity);
			builder.SetCustomTitle (AlertTitle);
			// The handlers are virtual, so subclasses send their own result after the base one for
			// the same click.
			builder.SetPositiveButton (btnPosText, PosButtonHandler);
			builder.SetNegativeButton (btnNegText, NegButtonHandler);

			return builder;
		}

		protected View AlertTitle
		{
			get {
				// Each read inflates a fresh header view; kinds with no case in the switch keep
				// the layout's default image.
				View v = Activity.LayoutInflater.Inflate (Resource.Layout.AlertTitle, null);
				var tvTitle = v.FindViewById<TextView> (Resource.Id.tvTitle);
				tvTitle.Text = this.title;
				var ivTitle = v.FindViewById<ImageView> (Resource.Id.ivTitle);
				switch (alertKind) 
				{
				case AlertKind.INFO:
				case AlertKind.INFO_ACTIVITY_INDICATION:
					ivTitle.SetImageDrawable (ResourceGen.GetDrawableByName (CommonConsts.Images.Alerts.INFO));
					break;
				case AlertKind.ADVICE:
				case AlertKind.AUDIO_VOLUME:
					ivTitle.SetImageDrawable (ResourceGen.GetDrawableByName (CommonConsts.Images.Alerts.ADVICE));
					break;
				case AlertKind.TIP:
				case AlertKind.TIP_CUSTOM_TITLE:
					ivTitle.SetImageDrawable (ResourceGen.GetDrawableByName (CommonConsts.Images.Alerts.INFO));
					break;
				case AlertKind.SETUP:
					ivTitle.SetImageDrawable (ResourceGen.GetDrawableByName (CommonConsts.Images.Alerts.SETTINGS));
					break;
				default:
					break;
				}
				return v;
			}
		}

		private void SetDefaults ()
		{
			SetButtonTexts (alertButtonKind, btnPosText, btnNegText);

			// Titel automatisch mit Standard-Titel befüllen falls kein eigener gesetzt wurde
			if (!string.IsNullOrWhiteSpace(title))
			{
				// A title given by the caller is kept but passed through TextFormatter.FirstUpper.
				title = TextFormatter.FirstUpper (title);
			} 
			else 
			{
				// Kinds without a case leave the title null or blank.
				switch (alertKind) 
				{
				case AlertKind.INFO:
				case AlertKind.INFO_ACTIVITY_INDICATION:
					title = (string)new I18nString (Texts.General.Information, "Information");
					break;
				case AlertKind.ADVICE:
				case AlertKind.AUDIO_VOLUME:
					title = (string)new I18nString (Texts.General.Advice, "Hinweis");
					break;
				case AlertKind.TIP:
				case AlertKind.TIP_CUSTOM_TITLE:
					title = (string)new I18nString (Texts.General.Hint, "Tipp");
					break;
				case AlertKind.SETUP:
					title = (string)new I18nString (Texts.General.SettingUp, "Einstellen");
					break;
				default:
					break;
				}
			}
		}

		protected virtual void PosButtonHandler(object s, DialogClickEventArgs e)
		{
			// The Intent serves only to build the extras Bundle; the result code is always Ok, and
			// the receiver tells events apart by the action string.
			var intent = new Intent ();
			intent.PutExtra (Action, ActionPosButton);
			receiver.Send (Result.Ok, intent.Extras);
		}
		protected virtual void NegButtonHandler(object s, DialogClickEventArgs e)
		{
			var intent = new Intent ();
			intent.PutExtra (Action, ActionNegButton);
			receiver.Send (Result.Ok, intent.Extras);
		}

		public override void OnCancel (IDialogInterface dialog)
		{
			// Reached when the dialog is canceled, for example by the back key or by an outside
			// touch when that is enabled, not by the two buttons.
			base.OnCancel (dialog);

			var intent = new Intent ();
			intent.PutExtra (Action, ActionCanceled);
			receiver.Send (Result.Ok, intent.Extras);
		}

		private void SetButtonTexts (AlertButtonKind ak, string pos = null, string neg = null)
		{
			// For the two-button kinds the caller's labels are used only as a pair: with pos
			// "Save" and neg null, NO_YES discards "Save" and takes the Texts.General no and yes
			// texts for both.
			switch (ak) 
			{
			case AlertButtonKind.NONE:
				btnPosText = null;
				btnNegText = null;
				break;
			case AlertButtonKind.OK:
				if (pos == null)
					btnPosText = (string)new I18nString (Texts.General.OK, "OK");
				else
					btnPosText = pos;
				break;
			case AlertButtonKind.CANCEL:
				if (neg == null)
					btnNegText = (string)new I18nString (Texts.General.Cancel, "ABBRECHEN");
				else
					btnNegText = neg;
				break;
			case AlertButtonKind.NO_YES:
				if (pos == null || neg == null)
				{
					btnNegText = (string)new I18nString (Texts.General.NoButton, "NEIN");
					btnPosText = (string)new I18nString (Texts.General.YesButton, "JA");
				}
				else
				{
					btnPosText = pos;
					btnNegText = neg;
				}
				break;
			case AlertButtonKind.CANCEL_OK:
				if (pos == null || neg == null)
				{
					btnNegText = (string)new I18nString (Texts.General.Cancel, "ABBRECHEN");
					btnPosText = (string)new I18nString (Texts.General.OK, "OK");
				}
				else
				{
					btnPosText = pos;
					btnNegText = neg;
				}
				break;
			case AlertButtonKind.REVERT_OK:
				if (pos == null || neg == null)
				{
					btnNegText = (string)new I18nString (Texts.General.Revert, "Zurücksetzen");
					btnPosText = (string)new I18nString (Texts.General.OK, "OK");
				}
				else
				{
					btnPosText = pos;
					btnNegText = neg;
				}
				break;
			default:
				break;
			}
		}
	}
}
