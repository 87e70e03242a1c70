/*
 * Holds the app's fixed values in nested static classes of one partial class: storage paths,
 * remote library settings, storage and analytics keys, default settings, manual-cook defaults,
 * colors, fonts, and asset paths for animations, images and sounds. Most members are static
 * readonly fields, set once when their nested class is initialized. A few are properties that are
 * recomputed on every read, and two of those create their folder on demand. Several defaults pair
 * an enum value with its integer as a string derived from it, so the two stay in step.
 * Fonts.PLATFORMFACTOR and Animations.CookAnimations are writable and shared, so a change made
 * anywhere is seen by every reader.
 */
using System;
using Android.App;
using DM_Control;
using System.IO;
using System.Collections.Generic;
using Telladex.Core.Settings;
using Android.OS;
using Exception = System.Exception;

namespace Telladex.Core
{
	public static partial class CommonConsts
	{

		public static class Misc {
			/// <summary>
			/// Recomputed on every read. The result ends with the platform separator, so callers
			/// can append a name directly, as LOCAL_LIB_DOWNLOADED does with "durolib/".
			/// </summary>
			public static string PATH_PERSONAL { get { return System.Environment.GetFolderPath (System.Environment.SpecialFolder.MyDocuments) + System.IO.Path.DirectorySeparatorChar; } }

			public static readonly string URL_KUHNRIKON = "https://www.cookware.example";
			public static readonly int MAX_DEVICE_NAME_LENGTH = 15;

			/// <summary>
			/// 2 * 60 * 60 = 7200, which is two hours if counted in seconds, the unit
			/// DefaultsCookManual.DURATION notes for its own value.
			/// </summary>
			public static readonly int DEFAULT_COOK_LATER = 2 * 60 * 60;
			/// <summary>
			/// The three factors rise from 0.3 to 0.6 to 1.0. DefaultsCookManual.VOLUMEFACTOR
			/// reuses the 0.6 value instead of repeating the number.
			/// </summary>
			public static readonly float VOLUMEFACTOR_BIG_PIECES = 0.3f;
			public static readonly float VOLUMEFACTOR_SMALL_PIECES = 0.6f;
			public static readonly float VOLUMEFACTOR_PASTY_LIQUID = 1.0f;

            /// <summary>
            /// Set once during Misc's static field initialization rather than on each read, unlike
            /// PATH_PERSONAL. It is built from the external storage root plus a fixed folder name
            /// and ends with a separator.
            /// </summary>
            public static readonly string ANDROID_PATH_SD_RENDAVIO = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + Path.DirectorySeparatorChar + "RendavioMelvemex" + Path.DirectorySeparatorChar;

            /// <summary>
            /// A bare file name with no folder part.
            /// </summary>
            public static readonly string FILENAME_DATABASE = "database.sqlite";
		}
			
		public static class Thermometer {
			public static readonly int DASHES_OUTER = 41;
			public static readonly int DASH_STEP = 2;
			public static readonly int LABEL_COUNT = 5;
			/// <summary>
			/// The Celsius and Fahrenheit ranges are set separately, not converted from each other:
			/// 40 °C is 104 °F, while the Fahrenheit start here is 90.
			/// </summary>
			public static readonly int START_CELSIUS = 40;
			public static readonly int END_CELSIUS = 120;
			public static readonly int START_FAHRENHEIT = 90;
			public static readonly int END_FAHRENHEIT = 250;
			public static readonly float START_ANGLE = 2.3561945f;
			public static readonly float END_ANGLE_INNER =  7.0685835f;
			public static readonly float END_ANGLE_OUTER = 4.4505897f;
			public static readonly float CONTROLLER_CYCLE_SECONDS = 4.75f;
		}

		//DB Objects
		public static class JSON {
            /// <summary>
            /// A relative path with a trailing slash. The downloaded locations below are absolute
            /// paths built at run time.
            /// </summary>
            public static readonly string LOCAL_LIB_INITIAL = "Data/durolib/";
            /// <summary>
            /// Each read checks for the folder under PATH_PERSONAL and creates it if it is missing,
            /// so callers get a directory that exists. That costs a file-system check on every
            /// read. If Directory.CreateDirectory fails, its exception comes out of this getter.
            /// </summary>
            public static string LOCAL_LIB_DOWNLOADED {
                get {
                    string path = CommonConsts.Misc.PATH_PERSONAL + "durolib/";
                    if (!Directory.Exists (path)) {
                        Directory.CreateDirectory (path);
                    }
                    return path;

                }
            }

            /// <summary>
            /// Follows the same check-and-create pattern, but under the app's cache directory,
            /// which Android may clear. It goes through Android.App.Application.Context, so it
            /// depends on the application context being available when read.
            /// </summary>
            public static string LOCAL_LIB_DOWNLOADED_TEMP {
                get {
                    string path = Android.App.Application.Context.CacheDir.AbsolutePath + "/durolib/";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    return path;

                }
            }
			/// <summary>
			/// LOCAL_IMAGES_FILENAME and LOCAL_IMAGES_SUBPATH are plain names with no separators,
			/// so they are joined to a folder elsewhere.
			/// </summary>
			public static readonly string LOCAL_IMAGES_FILENAME = "images.json";
			public static readonly string LOCAL_IMAGES_SUBPATH = "images";

			public static readonly string REMOTE_LANG_SUBFOLDER = "telladex-comfort-app";
			/// <summary>
			/// This suffix ends with FILE_EXTENSION, so a file named with it also matches the plain
			/// ".json" extension.
			/// </summary>
			public static readonly string REMOTE_IMAGE_SUFFIX = ".images.json";
			/// <summary>
			/// SOLBENOR_LIBRARY_URL, when set, points the app at another library server, such as the
			/// stand-in in stubs/LibraryServer.
			/// </summary>
			public static readonly string REMOTE_URL = System.Environment.GetEnvironmentVariable("SOLBENOR_LIBRARY_URL") ?? "https://app.cookware.example";
			/// <summary>
			/// Spells out REMOTE_LANG_SUBFOLDER + FILE_EXTENSION as a literal. Changing either of
			/// those does not change this value.
			/// </summary>
			public static readonly string ROOT_FILENAME = "telladex-comfort-app.json";
			public static readonly string FILE_EXTENSION = ".json";
			/// <summary>
			/// RECIPE_PREFIX is a name prefix with no folder part.
			/// </summary>
			public static readonly string RECIPE_PREFIX = "R_";
			public static readonly int DAYS_TO_DOWNLOAD = 3;
			public static readonly int POT_TOO_SMALL_CODE = -1;
		}

		/// <summary>
		/// Each string equals its field name. The string, not the field, is the stored key, so
		/// renaming a field is harmless, but changing a string stops it matching entries saved
		/// under the old one.
		/// </summary>
		public static class DBKeys {
			public static readonly string APP_VERSION = "APP_VERSION";
			public static readonly string LAST_DUROLIB_PATH = "LAST_DUROLIB_PATH";
			public static readonly string UUID = "UUID";
			public static readonly string INTRO_WIZARD = "INTRO_WIZARD";
			public static readonly string CONTROLLER_LOGGING_ENABLED = "CONTROLLER_LOGGING_ENABLED";
			public static readonly string LAST_EXP_ZIP_VERSION = "LAST_EXP_ZIP_VERSION";

			/// <summary>
			/// The LATER_ keys form one group of values stored together for a delayed cook: start
			/// time, active flag, durations, cook type and variant.
			/// </summary>
			public static readonly string LATER_STARTTIME = "LATER_STARTTIME";
			public static readonly string LATER_ISACTIVE = "LATER_ISACTIVE";
			public static readonly string LATER_DURATION = "LATER_DURATION";

			public static readonly string LATER_COOK_DURATION = "LATER_COOK_DURATION";
			public static readonly string LATER_COOK_TYPE = "LATER_COOK_TYPE";
			public static readonly string LATER_VARIANT = "LATER_VARIANT";
			public static readonly string LATER_VARIANT_AMOUNT = "LATER_VARIANT_AMOUNT";
		}

		//Insights Keys
		public static class Insights {
			/// <summary>
			/// These values use camelCase and differ from the DBKeys strings. For example, UUID is
			/// "uuid" here and "UUID" in DBKeys, so the two sets are not interchangeable.
			/// </summary>
			public static readonly String DEVICE_NAME = "deviceName";
			public static readonly String LOCALE = "locale";
			public static readonly String APP_LOCALE = "appLocale";
			public static readonly String APP_VERSION = "appVersion";
			public static readonly String CONTROLLER_VERSION = "controllerVersion";
			public static readonly String UUID = "uuid";
			public static readonly String COOK_ITEM_ID = "cookItemID";
			public static readonly String COOK_ITEM_NAME = "cookItemName";
			public static readonly String CONTROLLER_MESSAGE_ID = "controllerMessageID";
			public static readonly String CONTROLLER_MESSAGE_LOGGER_TEXT = "controllerMessageLoggerText";
			public static readonly String VIEW_STACK = "viewStack";
			public static readonly String COOK_ACTIVE = "cookActive";
			public static readonly String BLE_STATE = "bleState";

			public static class TrackID {
				public static readonly String APP_START = "appStart";
				public static readonly String SHOW_COOK_ITEM = "showCookItem";
				public static readonly String START_COOK = "startCook";
				public static readonly String ABORT_COOK = "abortCook";
				public static readonly String FINISH_COOK = "finishCook";
				public static readonly String ERROR_SHOW_COOK_ITEM = "errorShowCookItem";
				public static readonly String ERROR_CONTROLLER_MESSAGE = "errorControllerMessage";
				public static readonly String ERROR_NO_VARIANTS = "ERROR_NO_VARIANTS";
			}
		}

		//Default Settings Values
		public static class DefaultSettings {
			/// <summary>
			/// The settings defaults are kept as strings. Enum-backed ones pair an _ENUM field with
			/// its integer converted to text.
			/// </summary>
			public static readonly string ALARMTONE = "0";

			public static readonly int ALTITUDE = 500;
			public static readonly string LANGUAGE = "de-ch";
			public static readonly int STOVELEVELS = 10;
			/// <summary>
			/// bool.ToString() gives "False" with a capital F, so anything comparing against this
			/// default must match that spelling.
			/// </summary>
			public static readonly string STOVEBOOST = false.ToString();

			/// <summary>
			/// Static field initializers run in textual order, and STOVETYPE reads this field. If
			/// the string were moved above the enum, it would see default(StoveKind) instead.
			/// </summary>
			public static readonly StoveKind STOVETYPE_ENUM = StoveKind.Glass_Ceramic;
			public static readonly string STOVETYPE = ((int)STOVETYPE_ENUM).ToString();

			public static readonly Core.Settings.TemperatureUnit.Unit TEMPERATURETYPE_ENUM = Core.Settings.TemperatureUnit.Unit.CELSIUS;
			public static readonly string TEMPERATURETYPE = ((int)TEMPERATURETYPE_ENUM).ToString();

			/// <summary>
			/// Same pairing as STOVETYPE: POTSIZE becomes the integer of PotSize.DM22_6_L as text,
			/// and it depends on staying below this line.
			/// </summary>
			public static readonly PotSize POTSIZE_ENUM = PotSize.DM22_6_L;
		    public static readonly string POTSIZE = ((int) POTSIZE_ENUM).ToString();
        

			/// <summary>
			/// Unlike the pairs above, SOUND is the literal "1" and is not computed from
			/// SOUND_ENUM, so changing one leaves the other as it was.
			/// </summary>
			public static readonly string SOUND = 1.ToString();
			public static readonly NotifySoundKind SOUND_ENUM = NotifySoundKind.SOUND;

			/// <summary>
			/// The only default here kept as a bool rather than a string.
			/// </summary>
			public static readonly bool ALLOW_USAGE_STATS = true;

        }

		//Default Cook Manual Values
		public static class DefaultsCookManual {
			/// <summary>
			/// 5 * 60 = 300 seconds.
			/// </summary>
			public static readonly int DURATION = 5 * 60; //in seconds
			public static readonly Cooling STEAMRELEASE_ENUM = Cooling.fast;
			/// <summary>
			/// Derived from STEAMRELEASE_ENUM above it, so the string is the enum's integer as
			/// text.
			/// </summary>
			public static readonly string STEAMRELEASE = ((int)STEAMRELEASE_ENUM).ToString();
			public static readonly FoodKind STYLEOFFOOD_ENUM = FoodKind.small_pieces;
			/// <summary>
			/// Reading this initializes Misc as well, so using DefaultsCookManual also runs Misc's
			/// static initializers, including the external storage query.
			/// </summary>
			public static readonly float VOLUMEFACTOR = CommonConsts.Misc.VOLUMEFACTOR_SMALL_PIECES;
			public static readonly string STYLEOFFOOD = ((int)STYLEOFFOOD_ENUM).ToString();
			public static readonly int TEMPERATURE = 120;
			/// <summary>
			/// true.ToString() gives "True".
			/// </summary>
			public static readonly string SIEVE =  true.ToString();

			public static readonly PotFilling FOODAMOUNT_ENUM = PotFilling.filling_05;
		    /// <summary>
		    /// Derived from FOODAMOUNT_ENUM just above, which must stay declared before this line.
		    /// </summary>
		    public static readonly string FOODAMOUNT = ((int) FOODAMOUNT_ENUM).ToString();
		}


		/// <summary>
		/// Each color is an array of three channel values, with a fourth entry on the TRANSPARENT
		/// variants. The fields are readonly, but the arrays are not, so writing an element such as
		/// RED[0] changes the color for every user.
		/// </summary>
		public static class Colors {
			public static readonly UInt16[] RED = new UInt16[] { 225, 7, 27 };
			public static readonly UInt16[] RED_DARK = new UInt16[] { 202, 6, 24 };
			public static readonly UInt16[] RED_LIGHT = new UInt16[] { 229, 92, 105 };
			public static readonly UInt16[] RED_TRANSPARENT = new UInt16[] { 225, 7, 27, 170 };
			public static readonly UInt16[] RED_SUPER_TRANSPARENT = new UInt16[] { 225, 7, 27, 128 };
			public static readonly UInt16[] WHITE = new UInt16[] { 255, 255, 255 };
			public static readonly UInt16[] WHITE_TRANSPARENT = new UInt16[] { 255, 255, 255, 192 };
			public static readonly UInt16[] GREY = new UInt16[] { 153, 153, 153 };
			public static readonly UInt16[] GREY_LIGHT = new UInt16[] { 204, 204, 204 };
			public static readonly UInt16[] GREY_SUPER_LIGHT = new UInt16[] { 240, 240, 240 };
			public static readonly UInt16[] GREY_DARK = new UInt16[] { 51, 51, 51 };
			public static readonly UInt16[] BLACK = new UInt16[] { 0, 0, 0 };
		}

		//Fonts
		public static class Fonts {
			public static readonly String DEFAULT_FONT_BOLD = "HelveticaNeue-Bold";
			public static readonly String DEFAULT_FONT_LIGHT = "HelveticaNeue-Light";
            public static readonly string DEFAULT_FONT = "HelveticaNeue";

            /// <summary>
            /// Not readonly and starts at 1, so any code may set it. The FONT_SIZE values below are
            /// fixed numbers and do not include it.
            /// </summary>
            public static float PLATFORMFACTOR = 1f;

			public static readonly float FONT_SIZE_DEFAULT = 16f;

			public static readonly float FONT_SIZE_TITLE_SINGLE = 22f;
			public static readonly float FONT_SIZE_TITLE_DOUBLE = 16f;

			public static readonly float FONT_SIZE_SUBIMAGE_BOTTOMBAR = 10f;
			public static readonly float FONT_SIZE_SUBIMAGE_ALERT = 12f;
			public static readonly float FONT_SIZE_SUBIMAGE_HOME = 12f;
			public static readonly float FONT_SIZE_BLE_COUNTDOWN = 20f;

			public static readonly float FONT_SIZE_BUTTON_COOK = 20f;
			public static readonly float FONT_SIZE_BUTTON_POPUP = 16f;

			public static readonly float FONT_SIZE_VAL_W_UNIT_TALL = 26f;
		}

		//Animations
		public static class Animations {
			/// <summary>
			/// The CookAnimations entries carry their own ".svg" extension and do not use FILE_EXT.
			/// </summary>
			public static readonly String FILE_EXT = ".png";
			public static readonly String PATH_PREFIX = "Animations/";
			/// <summary>
			/// A list of pairs rather than a dictionary, so finding an AnimationID means scanning
			/// it, and duplicate IDs would not be rejected. The field is not readonly, and the list
			/// can be changed by any code. It relies on PATH_PREFIX being declared above it. The
			/// file prefixes a00 to a14 follow the list order across its 15 entries.
			/// </summary>
			public static List<System.Collections.Generic.KeyValuePair<AnimationID, String>> CookAnimations = new List<KeyValuePair<AnimationID, string>>{
				new KeyValuePair<AnimationID, string>(AnimationID.LIDOPEN, PATH_PREFIX + "a00_LidOpen.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.HEATUP, PATH_PREFIX + "a01_HeatingUp.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.COOK, PATH_PREFIX + "a02_Cooking.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.COOLDOWNOVERTEMP, PATH_PREFIX + "a03_CoolDownOverTemp.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.STEAMSLOW, PATH_PREFIX + "a04_SteamingSlow.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.COOLPASSIVE, PATH_PREFIX + "a05_CoolingPassive.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.VALVEEARLY, PATH_PREFIX + "a06_ValveEarly.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.TURNOFF, PATH_PREFIX + "a07_TurnOffInfo.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.BACKONSTOVE, PATH_PREFIX + "a08_BackOnStove.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.DISHING, PATH_PREFIX + "a09_Dishing.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.LIDCLOSE, PATH_PREFIX + "a10_LidClose.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.OFFLINEBACK, PATH_PREFIX + "a11_BluetoothBack.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.OFFLINEBUTTON, PATH_PREFIX + "a12_BluetoothHand.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.STEAMFAST, PATH_PREFIX + "a13_SteamingFast.svg"),
				new KeyValuePair<AnimationID, string>(AnimationID.COOKSTART, PATH_PREFIX + "a14_BluetoothOn.svg"),
			};

			public static class Update {
				/// <summary>
				/// Resolves to "Animations/update/". FILENAMES is a name prefix, and NR_FILES is 8.
				/// </summary>
				public static readonly String PATH = CommonConsts.Animations.PATH_PREFIX + "update/";
				public static readonly String FILENAMES = "animation_update_";
				public static readonly int NR_FILES = 8;
				public static readonly float ANIMATION_DURATION = 1f;
			}
		}

		/// <summary>
		/// Every path below is relative to "Images/". Some names share a file: SETTINGS and
		/// Menu.SETTINGS both use settings.png, and Settings.CLOCK and Menu.COOK_MANUAL both use
		/// manual_cooking.png.
		/// </summary>
		public static class Images {
			public static readonly String PATH_STATIC = "Images/";
			public static readonly String HOOK = PATH_STATIC + "check_mark.png";
			public static readonly String REFRESH = PATH_STATIC + "refresh.png";
			public static readonly String REVERT = PATH_STATIC + "revert.png";
			public static readonly String SLIDER_ARROW = PATH_STATIC + "arrow_slider_button.png";
			public static readonly String BACKGROUND = PATH_STATIC + "background_h1024.jpg";
			public static readonly String ABORT_X = PATH_STATIC + "cook_abort.png";
			public static readonly String POT_FILLING_SCALE = PATH_STATIC + "potfillscale.png";
			public static readonly String SETTINGS = PATH_STATIC + "settings.png";
			public static readonly String START_LATER_ICON = PATH_STATIC + "start_later_white.png";
			public static readonly String SLIDER_ACTIVE_BG = PATH_STATIC + "sliderbg.png";
			public static readonly String TELLADEX = PATH_STATIC + "telladex.jpg";

			/// <summary>
			/// Four files, one for each of the LOW, MEDIUM, FULL and NO names.
			/// </summary>
			public static class Bluetooth {
				public static readonly String LOW = CommonConsts.Images.PATH_STATIC + "bluetooth_low.png";
				public static readonly String MEDIUM = CommonConsts.Images.PATH_STATIC + "bluetooth_medium.png";
				public static readonly String FULL = CommonConsts.Images.PATH_STATIC + "bluetooth_full.png";
				public static readonly String NO = CommonConsts.Images.PATH_STATIC + "bluetooth_no.png";
			}

			public static class Menu {
				public static readonly String MENU_ICON = CommonConsts.Images.PATH_STATIC + "hamburger.png";
				public static readonly String MENU_ICON_ACTIVE_COOK_PROCESS = CommonConsts.Images.PATH_STATIC + "hamburger_red.png";
				public static readonly String ACTIVE_COOK_PROCESS = CommonConsts.Images.PATH_STATIC + "pot_red.png";
				public static readonly String SEARCH = CommonConsts.Images.PATH_STATIC + "search.png";
				public static readonly String COOK_MANUAL = CommonConsts.Images.PATH_STATIC + "manual_cooking.png";
				public static readonly String SETTINGS = CommonConsts.Images.PATH_STATIC + "settings.png";
				public static readonly String INFO = CommonConsts.Images.PATH_STATIC + "info.png";
				public static readonly String KUHNRIKONWEB = CommonConsts.Images.PATH_STATIC + "kuhnrikon_web.png";

			}

			/// <summary>
			/// The nested classes qualify PATH_STATIC through CommonConsts.Images, which
			/// initializes Images before these fields are built.
			/// </summary>
			public static class Settings {
				public static readonly String LANGUAGE = CommonConsts.Images.PATH_STATIC + "language_tall.png";
				public static readonly String ALTITUDE = CommonConsts.Images.PATH_STATIC + "sealevel_tall.png";
				public static readonly String TEMPERATURE = CommonConsts.Images.PATH_STATIC + "temperature_tall.png";
				public static readonly String STOVETYPE = CommonConsts.Images.PATH_STATIC + "stove_tall.png";
				public static readonly String STOVELEVELS = CommonConsts.Images.PATH_STATIC + "level_tall.png";

				public static readonly String TONE = CommonConsts.Images.PATH_STATIC + "sound_on.png";
				public static readonly String DEVICE = CommonConsts.Images.PATH_STATIC + "device_tall.png";

				public static readonly String CLOCK = CommonConsts.Images.PATH_STATIC + "manual_cooking.png";
				public static readonly String STEAM_RELEASE = CommonConsts.Images.PATH_STATIC + "steamrelease_tall.png";
				public static readonly String STYLE_OF_FOOD = CommonConsts.Images.PATH_STATIC + "style_of_food_tall.png";
				public static readonly String FOOD_AMOUNT = CommonConsts.Images.PATH_STATIC + "foodamount.png";
				public static readonly String SIEVE = CommonConsts.Images.PATH_STATIC + "trivet_tall.png";

				public static readonly String FAVORITE_ON = CommonConsts.Images.PATH_STATIC + "fav_on.png";
				public static readonly String FAVORITE_OFF = CommonConsts.Images.PATH_STATIC + "fav_off.png";
				public static readonly String FAVORITE_CATEGORY = CommonConsts.Images.PATH_STATIC + "category_fav.png";
				public static readonly String HINT = CommonConsts.Images.PATH_STATIC + "hint.png";
				public static readonly String NO_INTERNET = CommonConsts.Images.PATH_STATIC + "no_internet.png";
				public static readonly String LIQUID = CommonConsts.Images.PATH_STATIC + "liquid_tall.png";

				public static readonly String BUTTON_ON = CommonConsts.Images.PATH_STATIC + "on_button_tall.png";
				public static readonly String STEAM = CommonConsts.Images.PATH_STATIC + "steam.png";
			}

			public static class Alerts {
				public static readonly String COOK_LATER = CommonConsts.Images.PATH_STATIC + "start_later_tall.png";
				public static readonly String INFO = CommonConsts.Images.PATH_STATIC + "information_tall.png";
				public static readonly String ADVICE = CommonConsts.Images.PATH_STATIC + "advice_tall.png";
				public static readonly String SETTINGS = CommonConsts.Images.PATH_STATIC + "settings_red.png";

			}
		}

		/// <summary>
		/// Paths are relative to "Sounds/". NOTE uses an .m4r file, while the rest use .mp3.
		/// </summary>
		public static class Sounds {
			public static readonly String PATH_STATIC = "Sounds/";
			public static readonly String ALERT = PATH_STATIC + "alert.mp3";
			public static readonly String ERROR = PATH_STATIC + "error.mp3";
			public static readonly String CONNECT = PATH_STATIC + "connected.mp3";
			public static readonly String DISCONNECT = PATH_STATIC + "disconnected.mp3";
			public static readonly String NOTE = PATH_STATIC + "note.m4r";
		}

		//Intro
		public enum IntroPages {WELCOME, LANGUAGE, STOVESETTINGS, ALTITUDE, NOTIFICATION, BLE, STATS, END};

		/// <summary>
		/// Numbered 0 through 5 in declaration order, so reordering changes the integer value of
		/// each moved member.
		/// </summary>
		public enum MenuItems {ACTIVE_COOK_PROCESS, SEARCH, INFO, SETTINGS, COOK_MANUAL, WEB};
	}
}
