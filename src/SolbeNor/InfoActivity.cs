using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.DataAccess;

namespace SolbeNor
{
	/// <summary>
	/// Lists the info entries. A tapped entry opens this screen again with INFO_ENTRY set, which
	/// then shows the entry's content instead of the list. A long press on the version entry
	/// switches the controller's cook log on or off.
	/// </summary>
	[Activity(Theme = "@style/ThemeDetail", ParentActivity=typeof(MainActivity))]
	public class InfoActivity : BaseDetailActivity
	{
		public static readonly string INFO_ENTRY = "INFO_ENTRY";

		ListView _lv;
		List<string> _keys;
		string _entry;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			_entry = Intent.GetStringExtra(INFO_ENTRY);
			if (_entry == null)
			{
				SetContentView(Resource.Layout.Info);
				Init();
				// Keys and titles are listed in the same order, so a row's position gives its key.
				_keys = InfoScreen.Instance.Entries.Keys.ToList();
				_lv = FindViewById<ListView>(Resource.Id.infoListView);
				_lv.Adapter = new ArrayAdapter<string>(this, Resource.Layout.SettingEntryItem, Resource.Id.tvSettingEntryItem, InfoScreen.Instance.Entries.Values.ToList());
				_lv.ItemClick += HandleItemClick;
				_lv.ItemLongClick += HandleItemLongClick;
			}
			else
			{
				SetContentView(Resource.Layout.InfoEntry);
				Init();
				var webView = FindViewById<WebView>(Resource.Id.infoWebView);
				webView.LoadData(InfoScreen.Instance.GetEntryContent(_entry), "text/html", "UTF-8");
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (_entry == null)
			{
				SetTitleText(new I18nString(Texts.General.Info, "Info"));
			}
			else
			{
				SetTitleText(InfoScreen.Instance.Entries[_entry]);
			}
		}

		void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			Intent intent;
			switch (_keys[e.Position])
			{
				case "durolibupdate":
					intent = new Intent(this, typeof(UpdateActivity));
					break;
				case "intro":
					intent = new Intent(this, typeof(IntroActivity));
					break;
				default:
					intent = new Intent(this, typeof(InfoActivity));
					intent.PutExtra(INFO_ENTRY, _keys[e.Position]);
					break;
			}
			StartActivity(intent);
		}

		void HandleItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			if (!InfoScreen.IsVersionEntry(_keys[e.Position]))
				return;
			var logging = TelladexRepository.Instance.ControllerLoggingEnabled;
			logging.Value = (string)logging == bool.TrueString ? bool.FalseString : bool.TrueString;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_lv != null)
			{
				_lv.ItemClick -= HandleItemClick;
				_lv.ItemLongClick -= HandleItemLongClick;
			}
		}
	}
}
