/*
 * Shows the recipe tree in the slider. It labels the button with the cookbook icon and a localized
 * title with the given default text. Init runs on each view creation and on every language,
 * library or favorites change. It disposes the previous adapter and builds a new one over
 * RecipesHead, which reopens the level saved in CurrentNodeID.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.Content;

using Android.Support.V7.Widget;

namespace SolbeNor
{
	/// <summary>
	/// shows the available recipes from the duro lib
	/// </summary>
	public class DuroSliderRecipeFragment : DuroSliderFragment
	{
		public DuroSliderRecipeFragment () : base()
		{
		}

		#region implementation

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
		}

		public override void OnViewCreated (Android.Views.View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			Init ();
		}

		private void Init() 
		{
			SliderButton.FindViewById<ImageView> (Resource.Id.fragSliderItemIcon).SetImageResource (Resource.Drawable.Cookbook);
			TextView t = SliderButton.FindViewById<TextView> (Resource.Id.fragSliderItemTitle);
			t.Text = Telladex.Helpers.TextFormatter.Upper(new Telladex.Core.I18n.I18nString (Telladex.Core.I18n.Texts.General.SliderHomeCookRecipe, "REZEPTE"));


			// The Handle check skips an adapter whose Java peer is already gone, so it isn't
			// disposed twice.
			if (DuroSliderAdapter != null && DuroSliderAdapter.Handle != IntPtr.Zero) {
				DuroSliderAdapter.Dispose ();
			}

			// Must come after base.OnViewCreated, because the adapter constructor uses
			// RecyclerView and CurrentNodeID.
			DuroSliderAdapter = new DuroSliderAdapter (Telladex.Core.DuroLib.Instance.RecipesHead(), this);
			RecyclerView.SetAdapter (DuroSliderAdapter);
		}

		protected override void HandleLangChanged (object sender, KeyValuePair<string, string> e)
		{
			Init ();
		}

		#endregion
	}

}
