/*
 * Lists the variants of the cook item held in the shared PresentedCookItem setup on a white
 * background. Tapping a row stores that variant as the setup's selected Variant and redraws the
 * list. The adapter marks the row whose variant is the selected one with a hook icon and red text,
 * and shows the others in gray without an icon.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content;
using Telladex.Core.Cooking;
using Telladex.Models;
using Android.Support.V4.App;

namespace SolbeNor
{
	public class CookSingleIngrListFragment : Android.Support.V4.App.ListFragment
    {
		CookSingleIngrAdapter _adapter;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The adapter is built over the same Variants list that OnListItemClick indexes, so a
			// row position is also an index into Variants.
			_adapter = new CookSingleIngrAdapter(Activity, PresentedCookItem.Instance.Setup.CookItem.Variants);
			ListAdapter = _adapter;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var v = base.OnCreateView(inflater, container, savedInstanceState);

			v.Background = new ColorDrawable(Color.White);

			return v;
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
		}

		public override void OnListItemClick(ListView l, View v, int position, long id)
		{
			base.OnListItemClick (l, v, position, id);

			// Redrawing every row afterwards clears the mark on the previously selected row.
			PresentedCookItem.Instance.Setup.Variant = PresentedCookItem.Instance.Setup.CookItem.Variants [position];
			_adapter.NotifyDataSetChanged ();
		}
    }

	public class CookSingleIngrAdapter : ArrayAdapter<Telladex.Models.DuroLibVariantItem>
	{
        private readonly Activity _context;
        
		private readonly System.Collections.Generic.List<Telladex.Models.DuroLibVariantItem> _values;

		public CookSingleIngrAdapter(Activity ctx, System.Collections.Generic.List<Telladex.Models.DuroLibVariantItem> vals) : base(ctx, Resource.Layout.FragCookSingleIngrElement, vals)
		{
			_context = ctx;
			_values = vals;
		}

		/// <summary>
		/// Rows are recycled through convertView, so both branches below set the icon and the text
		/// colour; otherwise a reused row could keep an old mark.
		/// </summary>
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View row = convertView;

			if (row == null)
			{
				row = _context.LayoutInflater.Inflate (Resource.Layout.FragCookSingleIngrElement, parent, false);
			}

			TextView t = row.FindViewById<TextView> (Resource.Id.fragCookSingleIngrCaption);
			t.Text = _values [position].Caption;

			ImageView tagIcon = (ImageView)row.FindViewById (Resource.Id.fragCookSingleIngrTag);

			// Compares the row's variant with the selected one using ==; when no variant is
			// selected, every row takes the gray branch.
			if (PresentedCookItem.Instance.Setup.Variant == PresentedCookItem.Instance.Setup.CookItem.Variants [position]) 
			{
				tagIcon.SetImageDrawable (ResourceGen.GetDrawableByName (Telladex.Core.CommonConsts.Images.HOOK));
				t.SetTextColor (Android.App.Application.Context.Resources.GetColor (Resource.Color.RedTransparentDisabled));
			} 
            else 
			{
				tagIcon.SetImageDrawable (null);
				t.SetTextColor (Android.App.Application.Context.Resources.GetColor (Resource.Color.GrayTextOnWhite));
			}

			return row;
		}
	}
}
