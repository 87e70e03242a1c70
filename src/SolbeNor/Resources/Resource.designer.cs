#pragma warning disable 1591
// The resource ids of src/SolbeNor/Resources, kept by hand because no Android build runs here
// to generate them.

namespace SolbeNor
{
	
	
	public partial class Resource
	{
		
		public partial class Animation
		{
			
			public const int alphachangeshort_part1 = 0x7f040000;
			
			public const int alphachangeshort_part2 = 0x7f040001;
			
			public const int AnimExpand = 0x7f040002;
			
			public const int CollapseAnimation = 0x7f040003;
			
			public const int fade_out = 0x7f040004;
			
			public const int FadeInAnim = 0x7f040005;
			
			public const int FadeOutAnim = 0x7f040006;
			
			private Animation()
			{
			}
		}
		
		public partial class Color
		{
			
			public const int blue_thermo_inner_base = 0x7f060000;
			
			public const int blue_thermo_text = 0x7f060001;
			
			public const int DarkMainBlue = 0x7f060002;
			
			public const int details_background = 0x7f060003;
			
			public const int GrayTextOnWhite = 0x7f060004;
			
			public const int LightMainBlue = 0x7f060005;
			
			public const int normal_green = 0x7f060006;
			
			public const int org_color_normal = 0x7f060007;
			
			public const int org_color_text_small = 0x7f060008;
			
			public const int primary_dark = 0x7f060009;
			
			public const int redInfo = 0x7f06000a;
			
			public const int RedTransparentDisabled = 0x7f06000b;
			
			public const int SliderEndPadderSub = 0x7f06000c;
			
			public const int tasSilverSand = 0x7f06000d;
			
			public const int tasTerraMarine = 0x7f06000e;
			
			public const int White75AlphaColor = 0x7f06000f;
			
			public const int white_thermo = 0x7f060010;
			
			public const int yellow_thermo = 0x7f060011;
			
			private Color()
			{
			}
		}
		
		public partial class Drawable
		{
			
			public const int ble_wifi_good_ico = 0x7f020000;
			
			public const int ble_wifi_low_ich = 0x7f020001;
			
			public const int ble_wifi_medium_ico = 0x7f020002;
			
			public const int ble_wifi_none = 0x7f020003;
			
			public const int Cookbook = 0x7f020004;
			
			public const int ic_refresh_white_48dp = 0x7f020005;
			
			public const int icon = 0x7f020006;
			
			public const int IconFavorite = 0x7f020007;
			
			public const int StatusIcons = 0x7f020008;
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			public const int abortButton = 0x7f0a0000;
			
			public const int action_search = 0x7f0a0001;
			
			public const int activityControler = 0x7f0a0002;
			
			public const int animImgView = 0x7f0a0003;
			
			public const int backgroundImageView = 0x7f0a0004;
			
			public const int cookImageViewBg = 0x7f0a0005;
			
			public const int cookpagertabstrip = 0x7f0a0006;
			
			public const int cookviewPager = 0x7f0a0007;
			
			public const int devider = 0x7f0a0008;
			
			public const int doneButton = 0x7f0a0009;
			
			public const int drawer_layout = 0x7f0a000a;
			
			public const int etInput = 0x7f0a000b;
			
			public const int etSearch = 0x7f0a000c;
			
			public const int figureSettingEntry = 0x7f0a000d;
			
			public const int fragCookSingleIngrCaption = 0x7f0a000e;
			
			public const int fragCookSingleIngrTag = 0x7f0a000f;
			
			public const int fragment_cook_process_abort = 0x7f0a0010;
			
			public const int fragment_cook_process_general_instruction_text = 0x7f0a0011;
			
			public const int fragment_cook_process_general_instruction_view_top_img = 0x7f0a0012;
			
			public const int fragment_cook_process_general_thermometer = 0x7f0a0013;
			
			public const int fragment_cook_process_instruction_layout_btn = 0x7f0a0014;
			
			public const int fragment_cook_process_instruction_view = 0x7f0a0015;
			
			public const int fragment_cook_process_ongoing_btn = 0x7f0a0016;
			
			public const int fragment_cook_process_ongoing_info = 0x7f0a0017;
			
			public const int fragment_cook_process_scroll_view = 0x7f0a0018;
			
			public const int fragment_cook_process_thermometer_general_after_next_phase_text = 0x7f0a0019;
			
			public const int fragment_cook_process_thermometer_general_after_next_phase_time = 0x7f0a001a;
			
			public const int fragment_cook_process_thermometer_general_current_phase = 0x7f0a001b;
			
			public const int fragment_cook_process_thermometer_general_next_phase_text = 0x7f0a001c;
			
			public const int fragment_cook_process_thermometer_general_next_phase_time = 0x7f0a001d;
			
			public const int fragment_cook_process_webview_anim = 0x7f0a001e;
			
			public const int fragSliderItemIcon = 0x7f0a001f;
			
			public const int fragSliderItemTitle = 0x7f0a0020;
			
			public const int fragSliderLayout = 0x7f0a0021;
			
			public const int fragSliderRecyclerView = 0x7f0a0022;
			
			public const int imgDevice = 0x7f0a0023;
			
			public const int infoListView = 0x7f0a0024;
			
			public const int infoWebView = 0x7f0a0025;
			
			public const int introBallBar = 0x7f0a0026;
			
			public const int introBtnLeft = 0x7f0a0027;
			
			public const int introBtnRight = 0x7f0a0028;
			
			public const int introImg = 0x7f0a0029;
			
			public const int introLangLv = 0x7f0a002a;
			
			public const int introLangTv = 0x7f0a002b;
			
			public const int IntroPageTextView = 0x7f0a002c;
			
			public const int IntroTextPageListView = 0x7f0a002d;
			
			public const int IntroTextPageTextView = 0x7f0a002e;
			
			public const int ivIcon = 0x7f0a002f;
			
			public const int ivIconEnd = 0x7f0a0030;
			
			public const int ivp = 0x7f0a0031;
			
			public const int ivSelectedHook = 0x7f0a0032;
			
			public const int ivSettingEntryItem = 0x7f0a0033;
			
			public const int ivTitle = 0x7f0a0034;
			
			public const int llContainer = 0x7f0a0035;
			
			public const int llEffortMask = 0x7f0a0036;
			
			public const int llInputText = 0x7f0a0037;
			
			public const int menufavorite = 0x7f0a0038;
			
			public const int menuhint = 0x7f0a0039;
			
			public const int my_toolbar = 0x7f0a003a;
			
			public const int popup_image = 0x7f0a003b;
			
			public const int popup_text = 0x7f0a003c;
			
			public const int progressBar = 0x7f0a003d;
			
			public const int rb2Person = 0x7f0a003e;
			
			public const int rb4Person = 0x7f0a003f;
			
			public const int rb6Person = 0x7f0a0040;
			
			public const int rgPerson = 0x7f0a0041;
			
			public const int sb = 0x7f0a0042;
			
			public const int searchListView = 0x7f0a0043;
			
			public const int separator_line = 0x7f0a0044;
			
			public const int settingsEntryButton = 0x7f0a0045;
			
			public const int settingsEntryCheck = 0x7f0a0046;
			
			public const int settingsEntryTitle = 0x7f0a0047;
			
			public const int settingsHeaderProgress = 0x7f0a0048;
			
			public const int settingsHeaderTitle = 0x7f0a0049;
			
			public const int settingsItemDescription = 0x7f0a004a;
			
			public const int settingsItemLabel = 0x7f0a004b;
			
			public const int sliderButton = 0x7f0a004c;
			
			public const int solution_menu_icon = 0x7f0a004d;
			
			public const int solution_menu_item_text = 0x7f0a004e;
			
			public const int solution_menu_setting_value_text = 0x7f0a004f;
			
			public const int statusText = 0x7f0a0050;
			
			public const int toolbar = 0x7f0a0051;
			
			public const int tvBullet = 0x7f0a0052;
			
			public const int tvCookTimeCaption = 0x7f0a0053;
			
			public const int tvEffort = 0x7f0a0054;
			
			public const int tvInputTitle = 0x7f0a0055;
			
			public const int tvItem = 0x7f0a0056;
			
			public const int tvMessage = 0x7f0a0057;
			
			public const int tvNumber = 0x7f0a0058;
			
			public const int tvPersonen = 0x7f0a0059;
			
			public const int tvProgress = 0x7f0a005a;
			
			public const int tvSentence = 0x7f0a005b;
			
			public const int tvSettingEntryItem = 0x7f0a005c;
			
			public const int tvText = 0x7f0a005d;
			
			public const int tvTextStart = 0x7f0a005e;
			
			public const int tvTime = 0x7f0a005f;
			
			public const int tvTitle = 0x7f0a0060;
			
			public const int tvToolbarTitle = 0x7f0a0061;
			
			public const int txtSerial = 0x7f0a0062;
			
			public const int txtSettingEntryHeader = 0x7f0a0063;
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			public const int AlertSliderText = 0x7f030000;
			
			public const int AlertTitle = 0x7f030001;
			
			public const int Cook = 0x7f030002;
			
			public const int cook_manual_list_item = 0x7f030003;
			
			public const int CookRecipeIngredientItemDetail = 0x7f030004;
			
			public const int CookRecipeIngredientItemLine = 0x7f030005;
			
			public const int CookSingle_PrepItem = 0x7f030006;
			
			public const int CookSingle_PrepItemIconText = 0x7f030007;
			
			public const int CookSingle_PrepItemTextIcon = 0x7f030008;
			
			public const int EntryListSetup = 0x7f030009;
			
			public const int FragCookSingleIngrElement = 0x7f03000a;
			
			public const int fragment_cook_process = 0x7f03000b;
			
			public const int FragSlider = 0x7f03000c;
			
			public const int FragSliderElement = 0x7f03000d;
			
			public const int FragSliderEndPadder = 0x7f03000e;
			
			public const int FragSliderStartPadderArrow = 0x7f03000f;
			
			public const int FragSliderSubItemElement = 0x7f030010;
			
			public const int generic_popup_text = 0x7f030011;
			
			public const int HeaderListSetup = 0x7f030012;
			
			public const int Info = 0x7f030013;
			
			public const int InfoEntry = 0x7f030014;
			
			public const int Intro = 0x7f030015;
			
			public const int IntroLang = 0x7f030016;
			
			public const int IntroPageTextOptionsTemplateView = 0x7f030017;
			
			public const int IntroPageTextTemplateView = 0x7f030018;
			
			public const int ListItemLayout = 0x7f030019;
			
			public const int Main = 0x7f03001a;
			
			public const int MainMenuItem = 0x7f03001b;
			
			public const int PersonChoose = 0x7f03001c;
			
			public const int Search = 0x7f03001d;
			
			public const int SettingDevice = 0x7f03001e;
			
			public const int SettingEntry = 0x7f03001f;
			
			public const int SettingEntryItem = 0x7f030020;
			
			public const int Settings = 0x7f030021;
			
			public const int SettingsItem = 0x7f030022;
			
			public const int SplashScreen = 0x7f030023;
			
			public const int update = 0x7f030024;
			
			private Layout()
			{
			}
		}
		
		public partial class Menu
		{
			
			public const int cookmenu = 0x7f0b0000;
			
			public const int devicemenu = 0x7f0b0001;
			
			private Menu()
			{
			}
		}
		
		public partial class String
		{
			
			public const int app_name = 0x7f080000;
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			public const int ActiveCook = 0x7f090000;
			
			public const int CondensedMedium = 0x7f090001;
			
			public const int CookPageTitleText = 0x7f090002;
			
			public const int CookPageTitleTextSelected = 0x7f090003;
			
			public const int HomeTextMenu = 0x7f090004;
			
			public const int SettingEntry = 0x7f090005;
			
			public const int SettingEntryDisabled = 0x7f090006;
			
			public const int SettingEntryEnabled = 0x7f090007;
			
			public const int tasFontOpenSans_Small_Grey = 0x7f090008;
			
			public const int tasFontOpenSans_Small_Raspberry = 0x7f090009;
			
			public const int TextApp_D4_Meal_Value = 0x7f09000a;
			
			public const int TextApp_Info_Body = 0x7f09000b;
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
