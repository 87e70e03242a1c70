using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Telladex.Core.I18n;
using DM_Control;

namespace SolbeNor
{
	/// <summary>
	/// Listadapter for <see cref="CookSinglePrepListFragment"/>
	/// </summary>
	public class CookSinglePrepAdapter : ArrayAdapter<CookSinglePrepListFragment.ListItemType>
	{
		readonly Activity _context;
		readonly List<CookSinglePrepListFragment.ListItemType> _values;

		/// <summary>
		/// Initializes a new instance of the <see cref="SolbeNor.CookSinglePrepAdapter"/> class.
		/// </summary>
		/// <param name='ctx'>
		/// Activity whose layout inflater builds the rows.
		/// </param>
		/// <param name='vals'>
		/// Rows to show, in list order.
		/// </param>
		public CookSinglePrepAdapter (Activity ctx, List<CookSinglePrepListFragment.ListItemType> vals) : base(ctx, Resource.Layout.CookSingle_PrepItem, vals)
		{
			_context = ctx;
			_values = vals;
		}

		/// <summary>
		/// types of views
		/// </summary>
		enum ViewType
		{
			/// <summary>
			/// First row: Icon | Text
			/// </summary>
			ICON_TEXT = 0,
			/// <summary>
			/// Middle rows: Text | Icon
			/// </summary>
			TEXT_ICON = 1
		}

		/// <summary>
		/// Gets the number of Viewtypes
		/// </summary>
		public override int ViewTypeCount {
			// Must match the number of distinct values GetItemViewType can return (0 and 1);
			// ListView sizes its recycling pools from this count.
			get { return 2; }
		}

		/// <summary>
		/// Gets the type of the view for the item on the specified position
		/// </summary>
		/// <returns>The item view type.</returns>
		/// <param name="position">Position.</param>
		public override int GetItemViewType (int position)
		{
			// Duration and water hint share the icon-first layout; the filling title and filling
			// entries share the text-first type, so a recycled view may come from either of them.
			switch (_values [position].Kind) {
			case CookSinglePrepListFragment.ListItemType.RowKind.DURATION:
			case CookSinglePrepListFragment.ListItemType.RowKind.WATER_HINT:
				return (int)ViewType.ICON_TEXT;
			case CookSinglePrepListFragment.ListItemType.RowKind.TITLE_FILLING:
			case CookSinglePrepListFragment.ListItemType.RowKind.FILLING_ENTRY:
			default:
				return (int)ViewType.TEXT_ICON;
			}
		}

		/// <summary>
		/// Get the view for the specified position
		/// </summary>
		/// <returns>The view.</returns>
		/// <param name="position">Position.</param>
		/// <param name="convertView">View to reuse if possible.</param>
		/// <param name="parent">Parent.</param>
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = convertView;

			var listItem = _values [position];
			ImageView icon;
			TextView text;

			// Each case inflates only when convertView is null, so it relies on GetItemViewType
			// handing back a view of the same layout family for reuse.
			switch (listItem.Kind) {
			case CookSinglePrepListFragment.ListItemType.RowKind.DURATION:
				if (view == null) // no view to re-use, create new
					view = _context.LayoutInflater.Inflate (Resource.Layout.CookSingle_PrepItemIconText, parent, false);
				icon = view.FindViewById<ImageView> (Resource.Id.ivIcon);
				text = view.FindViewById<TextView> (Resource.Id.tvText);

				// set icon
				icon.SetImageDrawable (ResourceGen.GetDrawableByName (Telladex.Core.CommonConsts.Images.Settings.CLOCK));
				// set text
				var cookTime = new SpannableString (new I18nString (Texts.CookSettings.Time, "Garzeit") + "   ");
				// The label and its trailing spaces get the small grey style; the duration that
				// follows keeps the TextView's default appearance.
				cookTime.SetSpan (new TextAppearanceSpan (_context, Resource.Style.tasFontOpenSans_Small_Grey), 0, cookTime.Length (), SpanTypes.InclusiveInclusive);

				var cookTimeText = TextUtils.StringOrSpannedStringFormatted (cookTime);
				// Reads the current variant's Duration on every bind, so NotifyDataSetChanged is
				// enough to show an edited cook time.
				var durationText = TextUtils.StringOrSpannedStringFormatted (FormattedTextHelper.GetDuration (_context, PresentedCookItem.Instance.Setup.Variant.Duration));

				text.TextFormatted = TextUtils.ConcatFormatted (new Java.Lang.ICharSequence[] { cookTimeText, durationText });
				break;
			case CookSinglePrepListFragment.ListItemType.RowKind.WATER_HINT:
				if (view == null) // no view to re-use, create new
					view = _context.LayoutInflater.Inflate (Resource.Layout.CookSingle_PrepItemIconText, parent, false);
				icon = view.FindViewById<ImageView> (Resource.Id.ivIcon);
				text = view.FindViewById<TextView> (Resource.Id.tvText);

				// set icon
				icon.SetImageDrawable (ResourceGen.GetDrawableByName (Telladex.Core.CommonConsts.Images.Settings.LIQUID));
				// set text
				var waterHint = new SpannableString (PresentedCookItem.Instance.Setup.Variant.LiquidAmount);
				waterHint.SetSpan (new TextAppearanceSpan (_context, Resource.Style.tasFontOpenSans_Small_Grey), 0, waterHint.Length (), SpanTypes.InclusiveInclusive);
				text.TextFormatted = waterHint;
				break;

			case CookSinglePrepListFragment.ListItemType.RowKind.TITLE_FILLING:
				if (view == null) // no view to re-use, create new
					view = _context.LayoutInflater.Inflate (Resource.Layout.CookSingle_PrepItemTextIcon, parent, false);
				icon = view.FindViewById<ImageView> (Resource.Id.ivIconEnd);
				text = view.FindViewById<TextView> (Resource.Id.tvTextStart);

				// set icon
				icon.SetImageDrawable (ResourceGen.GetDrawableByName (Telladex.Core.CommonConsts.Images.Alerts.INFO));
				// set text
				var fillingHint = new SpannableString (new I18nString (Texts.General.Amount, "Füllmenge") + " " + PresentedCookItem.Instance.Setup.CookItem.Caption);
				fillingHint.SetSpan (new TextAppearanceSpan (_context, Resource.Style.tasFontOpenSans_Small_Raspberry), 0, fillingHint.Length (), SpanTypes.InclusiveInclusive);

				text.TextFormatted = fillingHint;
				break;
			case CookSinglePrepListFragment.ListItemType.RowKind.FILLING_ENTRY:
			default:
				// FILLING_ENTRY and unknown kinds inflate CookSingle_PrepItem but look up
				// tvTextStart and ivIconEnd, the same ids as the text-icon layout; a recycled
				// title row is reused as is.
				if (view == null) // no view to re-use, create new
					view = _context.LayoutInflater.Inflate (Resource.Layout.CookSingle_PrepItem, parent, false);
				text = view.FindViewById<TextView> (Resource.Id.tvTextStart);
				icon = view.FindViewById<ImageView> (Resource.Id.ivIconEnd);
				I18nString fillingText;
				// Settings are keyed by the numeric PotFilling value as a string; if the key is
				// missing, TryGetValue leaves fillingText null.
				Telladex.DataAccess.TelladexRepository.Instance.ManualFoodAmount.AvailableSettings.TryGetValue (((int)listItem.Filling).ToString (), out fillingText);
				text.Text = (string)fillingText;

				// Only the entry equal to the current setup's Filling gets the highlight colour
				// and hook icon; every other entry clears both, so recycled rows lose a stale
				// mark.
				if (listItem.Filling == PresentedCookItem.Instance.Setup.Filling) {
					text.SetTextColor (_context.Resources.GetColor (Resource.Color.tasTerraMarine));
					icon.SetImageDrawable (ResourceGen.GetDrawableByName (Telladex.Core.CommonConsts.Images.HOOK));
				} else {
					icon.SetImageDrawable (null);
					text.SetTextColor (Android.App.Application.Context.Resources.GetColor (Resource.Color.tasSilverSand));
				}
				break;
			}

			return view;
		}
	}
}
