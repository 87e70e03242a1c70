/*
 * Supplies the rows of the ingredient list. Row 0 is a header for choosing the number of persons
 * and the cook time, and each later row shows one ingredient, so positions are shifted by one
 * against the ingredient list. The header reads and writes the PresentedCookItem singleton: a
 * radio change calls PersonChange, and tapping the effort area opens a time picker that sets or
 * reverts the variant's duration. Handlers attached while the header is inflated are detached in
 * Dispose, which the ingredient fragment calls before it swaps adapters.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.Helpers;
using Telladex.Models;

namespace SolbeNor
{
	/// <summary>
	/// Adapter for ingredients + personchoose-listview in class CookRecipeIngrListFragment
	/// </summary>
	public class CookRecipeIngrAdapter : ArrayAdapter<DuroLibRecipeItem.Ingredient>
	{
		private readonly Activity _context;
		/// <summary>
		/// Holds the views of the most recently inflated header so that Dispose can detach the
		/// handlers attached to them.
		/// </summary>
		private RadioGroup _radioGroup;
		private LinearLayout _llEffort;
		private readonly List<DuroLibRecipeItem.Ingredient> _values;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="SolbeNor.CookRecipeIngrAdapter"/> class.
		/// </summary>
		/// <param name="ctx">Parent Activity.</param>
		/// <param name="vals">Collection of Ingredients</param>
		public CookRecipeIngrAdapter (Activity ctx, List<DuroLibRecipeItem.Ingredient> vals) : base (ctx, Resource.Layout.CookRecipeIngredientItemDetail, vals)
		{
			_context = ctx;
			_values = vals;
		}

		/// <summary>
		/// element-count (increased by one because of personChoose-mask)
		/// </summary>
		public override int Count { get { return _values.Count + 1; } }

		/// <summary>
		/// types of views
		/// </summary>
		enum ViewType
		{
			/// <summary>
			/// first line
			/// </summary>
			PERSON_CHOOSE,

			/// <summary>
			/// Ingredient row
			/// </summary>
			INGREDIENT
		}

		/// <summary>
		/// get amount of views we need for this type
		/// </summary>
		/// <value>The view type count.</value>
		public override int ViewTypeCount { get { return 2; } }

		/// <summary>
		/// Get the view-type of the current position
		/// </summary>
		/// <param name="position">Position.</param>
		/// <returns>The ViewType value as int.</returns>
		public override int GetItemViewType (int position)
		{
			// Only position 0 is the header. With 3 ingredients, Count is 4 and positions 1 to 3
			// are ingredient rows.
			if (position == 0)
				return (int)ViewType.PERSON_CHOOSE;
			else
				// Ingredient
				return (int)ViewType.INGREDIENT;
		}

		/// <summary>
		/// Get the row view for the specified position.
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="convertView">View to reuse if possible.</param>
		/// <param name="parent">Parent.</param>
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = convertView;

			if (position == 0) {
				// The header is wired only when it is inflated. A recycled header keeps its
				// listeners and its checked button, while the texts below are refreshed on every
				// call.
				if (view == null) // no view to re-use, create new
				{
					view = _context.LayoutInflater.Inflate (Resource.Layout.PersonChoose, parent, false);
					//RadioGroup
					_radioGroup = view.FindViewById<RadioGroup> (Resource.Id.rgPerson);
					// Checking a button before subscribing keeps this initial selection from
					// firing RadioGroup_CheckedChange and calling PersonChange.
					CheckRadioButton (_radioGroup, PresentedCookItem.Instance.Setup.Persons);
					_radioGroup.CheckedChange += RadioGroup_CheckedChange;

					//Effort
					_llEffort = view.FindViewById<LinearLayout> (Resource.Id.llEffortMask);
					_llEffort.Click += LlEffortClick_Click;

					var person2 = view.FindViewById<RadioButton> (Resource.Id.rb2Person);
					var person4 = view.FindViewById<RadioButton> (Resource.Id.rb4Person);
					var person6 = view.FindViewById<RadioButton> (Resource.Id.rb6Person);

					// All three buttons start hidden, and only the counts listed for the current
					// pot are shown; values other than 2, 4 and 6 show no button.
					person2.Visibility = ViewStates.Gone;
					person4.Visibility = ViewStates.Gone;
					person6.Visibility = ViewStates.Gone;

					foreach (int p in PresentedCookItem.Instance.Setup.AvailablePersonsForCurrentPot) 
					{
						switch (p) {
						case 2:
							person2.Visibility = ViewStates.Visible;
							break;
						case 4:
							person4.Visibility = ViewStates.Visible;
							break;
						case 6:
							person6.Visibility = ViewStates.Visible;
							break;
						}
					}
				}
					
				//pictureDishes
				var tvCaption = view.FindViewById<TextView> (Resource.Id.tvPersonen);
				tvCaption.Text = new I18nString (Texts.General.Persons, "Personen");

				var tvCookTimeCaption = view.FindViewById<TextView> (Resource.Id.tvCookTimeCaption);
				tvCookTimeCaption.Text = new I18nString (Texts.General.CookTime, "Garzeit");

				var tvTime = view.FindViewById<TextView> (Resource.Id.tvTime);
				// The cast drops fractional seconds before formatting.
				tvTime.Text = TextFormatter.NiceTime ((int)PresentedCookItem.Instance.Setup.Variant.Duration.TotalSeconds, false);

				var tvEffort = view.FindViewById<TextView> (Resource.Id.tvEffort);
				// Effort plus how far the custom duration differs from the original. For example,
				// 10 min effort with a 50 min duration and a 40 min original gives 20 min; a
				// shortened duration subtracts.
				var totalAddTime = PresentedCookItem.Instance.Setup.CurrentInstruction.Effort + (PresentedCookItem.Instance.Setup.Variant.Duration - PresentedCookItem.Instance.Setup.Variant.DurationOriginal);
				tvEffort.Text = new I18nString (Texts.General.Effort, "Aufwand") + " " + TextFormatter.NiceTime ((int)totalAddTime.TotalSeconds, false);

			} else {
				if (view == null) // no view to re-use, create new
					view = _context.LayoutInflater.Inflate (Resource.Layout.CookRecipeIngredientItemDetail, parent, false);
				var text = view.FindViewById<TextView> (Resource.Id.tvText);
				// Ingredient rows are offset by one, so position 1 shows _values[0]. Assigning the
				// ingredient to Text relies on its conversion to string.
				text.Text = _values [position - 1];
			}
			return view;
		}

		#region akward android-stuff
		protected override void Dispose (bool disposing)
		{
			// Handlers are removed only while the wrapped Java view still has a non-zero handle.
			if (_llEffort != null && _llEffort.Handle != IntPtr.Zero) _llEffort.Click -= LlEffortClick_Click;
			if (_radioGroup != null && _radioGroup.Handle != IntPtr.Zero) _radioGroup.CheckedChange -= RadioGroup_CheckedChange;

			base.Dispose (disposing);
		}

		void LlEffortClick_Click (object sender, EventArgs e)
		{
			var kind = AlertKind.SETUP;
			var button = AlertButtonKind.REVERT_OK;
			var timeSpan = PresentedCookItem.Instance.Setup.Variant.Duration;
			var msg = new I18nString (Texts.General.Messages.ChooseNewCookTime, "Bitte wählen Sie eine neue Garzeit aus:");

			// One callback reverts the custom duration and temperature, and the other stores the
			// picked span as the variant's new Duration.
			var inst = new TimePickerDialogFragment (kind, button, timeSpan, null, null, null, msg, null, () => {
				PresentedCookItem.Instance.Setup.Variant.RevertCustomDurationAndTemperature ();
			}, null, t => {
				PresentedCookItem.Instance.Setup.Variant.Duration = t;
			});
			inst.Show (_context.FragmentManager, "TAG");
		}

		void RadioGroup_CheckedChange (object sender, RadioGroup.CheckedChangeEventArgs e)
		{
			// Any id other than the three person buttons leaves the person count unchanged.
			switch (e.CheckedId) {
			case Resource.Id.rb2Person:
				PresentedCookItem.Instance.PersonChange (2);
				break;
			case Resource.Id.rb4Person:
				PresentedCookItem.Instance.PersonChange (4);
				break;
			case Resource.Id.rb6Person:
				PresentedCookItem.Instance.PersonChange (6);
				break;
			}
		}

		void CheckRadioButton(RadioGroup g, int persons)
		{
			// Unlisted counts fall back to the 4-person button. For example, 3 checks rb4Person
			// without calling PersonChange, because this runs before the handler is attached.
			switch(persons)
			{
			case 2:
				g.Check (Resource.Id.rb2Person);
				break;
			case 4:
				g.Check (Resource.Id.rb4Person);
				break;
			case 6:
				g.Check (Resource.Id.rb6Person);
				break;
			default:
				g.Check (Resource.Id.rb4Person);
				break;
			}
		}

		#endregion
	}
}
