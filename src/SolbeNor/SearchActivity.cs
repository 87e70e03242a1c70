using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Core.I18n;
using Telladex.Helpers;
using Telladex.Models;

namespace SolbeNor
{
	/// <summary>
	/// Searches the cook times and recipes by caption while the term is typed. A tapped result
	/// opens in CookActivity the way the sliders open it.
	/// </summary>
	[Activity(Theme = "@style/ThemeDetail", ParentActivity=typeof(MainActivity))]
	public class SearchActivity : BaseDetailActivity
	{
		EditText _etSearch;
		ListView _lv;
		// A copy, because DuroSearch clears and refills its own list on every search.
		List<DuroLibItem> _results = new List<DuroLibItem>();

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.Search);
			Init();

			_etSearch = FindViewById<EditText>(Resource.Id.etSearch);
			_etSearch.Hint = new I18nString(Texts.General.Messages.SearchPlaceholder, "Suchbegriff");
			_etSearch.TextChanged += HandleTextChanged;
			_lv = FindViewById<ListView>(Resource.Id.searchListView);
			_lv.ItemClick += HandleItemClick;
		}

		protected override void OnResume()
		{
			base.OnResume();
			SetTitleText(new I18nString(Texts.General.Search, "Suche"));
		}

		void HandleTextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			_results = DuroSearch.Instance.SearchForCaption(_etSearch.Text).ToList();
			_lv.Adapter = new ArrayAdapter<string>(this, Resource.Layout.SettingEntryItem, Resource.Id.tvSettingEntryItem,
				_results.Select(r => TextFormatter.FirstUpper(r.Caption)).ToList());
		}

		void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The search returns cook items only.
			var item = _results[e.Position] as DuroLibCookItem;
			var intent = new Intent(this, typeof(CookActivity));

			// As in the sliders, SHOWPROCESS is set only for the item that is cooking now.
			if (Cook.Instance.CookProcessActive && item == Cook.Instance.CookSetup.CookItem)
				intent.PutExtra(CookActivity.INTENT_SHOW_PROCESS, true);

			PresentedCookItem.Instance.SetUpComingCookItem(item.Kind, item);
			StartActivity(intent);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_etSearch.TextChanged -= HandleTextChanged;
			_lv.ItemClick -= HandleItemClick;
		}
	}
}
