/*
 * Shows the base alert with a single-choice list whose current entry is highlighted, and reports
 * the index of a tapped row through a ListDialogReceiver. The list and selected index are stored
 * in Arguments beside the base settings. A tap sends the chosen index and dismisses the dialog.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Telladex.Core;
using Fragment = Android.Support.V4.App.Fragment;

namespace SolbeNor
{
	public class ListDialogFragment : BaseDialogFragment
	{		
		public const string ActionChosenItem = "chosen";
		public const string ParamIndex = "index";

		private string[] _list;
		private int _selected;

		public delegate void ChosenListItem(int index);
		
		public ListDialogFragment():base()
		{
		}

		public ListDialogFragment (AlertKind ak, AlertButtonKind abk, string[] list, int selected, string htmlMsg = null, string btnPText = null, string btnNText = null, string title = null, Action posButton = null, Action negButton = null, Action cancel = null, ChosenListItem chosen = null) : base(ak, abk, htmlMsg, btnPText, btnNText, title, posButton, negButton, cancel)
		{
			_list = list;
			_selected = selected;
			// Replaces the receiver built by the base constructor, and the put below overwrites
			// its "receiver" entry, so the base OnCreate restores this one.
			receiver = new ListDialogReceiver (posButton, negButton, cancel, chosen);
			if(Arguments == null)
			{
				Arguments = new Bundle ();
			}

			Arguments.PutParcelable ("receiver", receiver);
			Arguments.PutInt ("selected", _selected);
			Arguments.PutStringArray ("list", _list);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			_list = Arguments.GetStringArray ("list");
			// A missing "selected" entry falls back to the first row.
			_selected = Arguments.GetInt ("selected", 0);
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			AlertDialog.Builder builder = base.GetAlertBuilder ();

			// The list is copied into a new List, and the adapter keeps a reference to this
			// fragment so it can read _selected while drawing rows.
			builder.SetSingleChoiceItems (new ListDialogAdapter (Activity, new List<string>(_list), this), _selected, ListClickHandler);
			return builder.Create ();
		}

		private void ListClickHandler(object s, DialogClickEventArgs e)
		{
			// e.Which is the zero-based row, so a tap on the third row sends index 2.
			_selected = e.Which;

			var intent = new Intent ();
			intent.PutExtra (Action, ActionChosenItem);
			intent.PutExtra (ParamIndex, _selected);
			receiver.Send (Result.Ok, intent.Extras);

			// The dialog closes as soon as the choice is sent, with no button press.
			if (s is Dialog)
			{
				(s as Dialog).Dismiss ();
			}
		}

		internal class ListDialogAdapter : ArrayAdapter<string>
		{
			private readonly List<string> _values;
			private readonly Activity _context;
			private readonly ListDialogFragment _frag;

			public ListDialogAdapter(Activity ctx, List<string> vals, ListDialogFragment frag) : base(ctx, Resource.Layout.ListItemLayout, vals)
			{
				_context = ctx;
				_values = vals;
				_frag = frag;
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				View view = convertView;
		
				if (view == null)
						view = _context.LayoutInflater.Inflate(Resource.Layout.ListItemLayout, parent, false);
		
				// Rows are recycled through convertView, so both branches below must set the color
				// and the image, or a reused row would keep an old highlight.
				var tvTitle = view.FindViewById<TextView> (Resource.Id.tvItem);
				var ivPic = view.FindViewById<ImageView> (Resource.Id.ivSelectedHook);
		
				// Get data to display
				tvTitle.Text = _values[position];
		
				// Select current item
				if (_frag._selected == position) 
				{
					// Mark as selected
					tvTitle.SetTextColor (_context.Resources.GetColor(Resource.Color.org_color_normal));
					ivPic.SetImageDrawable(ResourceGen.GetDrawableByName(CommonConsts.Images.HOOK));
				}else
				{
					// Mark as unselected
					tvTitle.SetTextColor (_context.Resources.GetColor(Resource.Color.org_color_text_small));
					ivPic.SetImageDrawable(null);
				}

				return view;
			}
		}
	}
}
