using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.Models;
using DM_Control;

namespace SolbeNor
{
	/// <summary>
	/// List of the cook time, the liquid hint, and the pot filling levels for a single food;
	/// picking a level writes it into the shared setup.
	/// </summary>
	public class CookSinglePrepListFragment : ListFragment
	{
		CookSinglePrepAdapter _adapter;
		List<ListItemType> _itemList;
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// The row list is built once and never changes; only the displayed values, read from
			// the shared setup, change.
			_itemList = ItemList;
			_adapter = new CookSinglePrepAdapter (Activity, _itemList);
			ListAdapter = _adapter;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView (inflater, container, savedInstanceState);
			//wichtig wegen der Farbe beim Animieren des öffnens oder schließens
			view.Background = new ColorDrawable (Color.White);

			// reaction on variant-change
			PresentedCookItem.Instance.Setup.VariantChanged -= HandleVariantChanged;
			PresentedCookItem.Instance.Setup.VariantChanged += HandleVariantChanged;

			return view;
		}

		public override void OnDestroy ()
		{
			PresentedCookItem.Instance.Setup.VariantChanged -= HandleVariantChanged;
			base.OnDestroy ();
		}

		void HandleVariantChanged (object sender, DuroLibVariantItem e)
		{
			// The rows hold no values of their own, so refreshing the adapter re-reads the new
			// variant.
			_adapter.NotifyDataSetChanged ();
		}

		public override void OnListItemClick (ListView l, View v, int position, long id)
		{
			base.OnListItemClick (l, v, position, id);

			// Rows are matched by Kind; the water hint row has no click action.
			if (_itemList [position].Kind == ListItemType.RowKind.DURATION) {
				var kind = AlertKind.SETUP;
				var button = AlertButtonKind.REVERT_OK;
				var timeSpan = PresentedCookItem.Instance.Setup.Variant.Duration;
				var msg = new I18nString (Texts.General.Messages.ChooseNewCookTime, "Bitte wählen Sie eine neue Garzeit aus:");

				// The revert callback restores the variant's original duration and temperature,
				// the confirm callback stores the picked time; both refresh the list.
				var inst = new TimePickerDialogFragment (kind, button, timeSpan, null, null, null, msg, null, () => {
					PresentedCookItem.Instance.Setup.Variant.RevertCustomDurationAndTemperature ();
					_adapter.NotifyDataSetChanged ();
				}, null, t => {
					PresentedCookItem.Instance.Setup.Variant.Duration = t;
					_adapter.NotifyDataSetChanged ();
				});
				inst.Show (Activity.FragmentManager, "TAG");
			} else if (_itemList [position].Kind == ListItemType.RowKind.TITLE_FILLING) {
				var kind = AlertKind.INFO;
				var button = AlertButtonKind.OK;
				var msg = new I18nString (Texts.General.Messages.PotFillingsInfo, "Info über Füllmengen.");

				var inst = new TextDialogFragment (kind, button, msg, drawablePath: CommonConsts.Images.POT_FILLING_SCALE);
				inst.Show (Activity.FragmentManager, "TAG");
			} else if (_itemList [position].Kind == ListItemType.RowKind.FILLING_ENTRY) {
				// Writes the clicked level into the shared setup, then redraws so the hook moves
				// to the new row.
				PresentedCookItem.Instance.Setup.Filling = _itemList [position].Filling;
				_adapter.NotifyDataSetChanged ();
			}
		}

		/// <summary>
		/// possible Preparation-views
		/// </summary>
		public enum ViewType
		{
			/// <summary>
			/// message for cookTime
			/// </summary>
			DURATION = 0,

			/// <summary>
			/// related message for necessary amount of liquid
			/// </summary>
			WATER_HINT,

			/// <summary>
			/// headline for displaying possible potfillings
			/// </summary>
			TITLE_FILLING,

			/// <summary>
			/// possible potfillings
			/// </summary>
			FILLING_ENTRY
		}

		/// <summary>
		/// Define a class for the data, which is bound to the corresponding ListItemType. Here there is no real correspondence
		/// because the listrows are dependent on the variables given on the created dishes
		/// </summary>
		public class ListItemType
		{
			/// <summary>
			/// kind of info to view in ListItem
			/// </summary>
			/// <value>The kind.</value>
			public RowKind Kind { get; set; }

			/// <summary>
			/// concrete specified potfilling
			/// </summary>
			/// <value>The filling.</value>
			public PotFilling Filling { get; set; }

			/// <summary>
			/// Initializes a new instance of the
			///  <see cref="SolbeNor.CookSinglePrepListFragment+ListItemType"/> class.
			/// </summary>
			/// <param name="t">Kind of row.</param>
			/// <param name="f">The filling.</param>
			public ListItemType (RowKind t, PotFilling f)
			{
				Kind = t;
				Filling = f;
			}

			/// <summary>
			/// Type of ListItems
			/// </summary>
			public enum RowKind
			{
				DURATION = 0,
				WATER_HINT,
				TITLE_FILLING,
				FILLING_ENTRY
			}
		}

		/// <summary>
		/// Reads the preparation values of a Dish and transforms these into ListItemTypes, which are shown in the
		/// corresponding ListView
		/// </summary>
		/// <value>The item list.</value>
		static List<ListItemType> ItemList {
			get {
				var list = new List<ListItemType> ();

				// Rows without a filling use default(PotFilling) only as a placeholder; the
				// adapter reads Filling only for FILLING_ENTRY rows.
				list.Add (new ListItemType (ListItemType.RowKind.DURATION, default(PotFilling)));
				list.Add (new ListItemType (ListItemType.RowKind.WATER_HINT, default(PotFilling)));
				list.Add (new ListItemType (ListItemType.RowKind.TITLE_FILLING, default(PotFilling)));

				// Entry order here is the order shown on screen.
				list.Add (new ListItemType (ListItemType.RowKind.FILLING_ENTRY, PotFilling.filling_min));
				list.Add (new ListItemType (ListItemType.RowKind.FILLING_ENTRY, PotFilling.filling_03));
				list.Add (new ListItemType (ListItemType.RowKind.FILLING_ENTRY, PotFilling.filling_05));
				list.Add (new ListItemType (ListItemType.RowKind.FILLING_ENTRY, PotFilling.filling_07));
				return list;
			}
		}
	}
}
