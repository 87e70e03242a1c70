/*
 * Builds an alert dialog from the generic text-popup layout: an HTML message between the base
 * class's buttons, plus an optional progress spinner and an optional drawable image. The image
 * name is kept in the Arguments bundle, which survives recreation through the parameterless
 * constructor, and OnCreate reads it back.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Graphics;
using Telladex.Core;

namespace SolbeNor
{
	/// <summary>
	/// Buttons around Message
	///  
	/// 1. (Negative) Button left  
	/// 2. Message
	/// 3. (Positive) Button right
	/// 
	/// </summary>
	public class TextDialogFragment : BaseDialogFragment
	{
		private TextView _tv;
		private string _drawablePath;

		public TextDialogFragment()
		{
		}

		public TextDialogFragment(AlertKind ak, AlertButtonKind abk, string htmlMsg = null, string btnPText = null,
			string btnNText = null, string title = null,
			Action posButton = null, Action negButton = null, Action cancel = null, string drawablePath = "") : 
		base(ak, abk, htmlMsg, btnPText, btnNText, title, posButton, negButton, cancel)
		{
			_drawablePath = drawablePath;

			if (Arguments == null)
			{ // fragment has been destroyed, and recreated -> bundle param cleared -> restore bundle
				Arguments = new Bundle();
			}

			// Stored in the bundle as well as the field; OnCreate overwrites the field from the
			// bundle, so the bundle value is the one used.
			Arguments.PutString("drawablePath", drawablePath);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			_drawablePath = Arguments.GetString("drawablePath");
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			AlertDialog.Builder builder = GetAlertBuilder();

			View v = Activity.LayoutInflater.Inflate(Resource.Layout.generic_popup_text, null);

			_tv = v.FindViewById<TextView>(Resource.Id.popup_text);
			SetMessage(_tv);

			// Only INFO_ACTIVITY_INDICATION reveals the spinner in the layout.
			if (alertKind == AlertKind.INFO_ACTIVITY_INDICATION)
			{
				var activityIndicator = v.FindViewById<ProgressBar>(Resource.Id.activityControler);
				activityIndicator.Visibility = ViewStates.Visible;
			}

			// A blank or null name leaves the image view as the layout defines it.
			if (!string.IsNullOrWhiteSpace(_drawablePath))
			{
				var iv = v.FindViewById<ImageView>(Resource.Id.popup_image);
				iv.Visibility = ViewStates.Visible;
				iv.SetImageDrawable(ResourceGen.GetDrawableByName(_drawablePath));
			}

			builder.SetView(v); // not with builder.setMessage()
			return builder.Create();
		}

		public void UpdateMessage(string htmlMsg)
		{
			htmlMessage = htmlMsg;
			// _tv is the view assigned in OnCreateDialog, so the new text goes into the dialog
			// already shown.
			SetMessage(_tv);
		}
	}
}
