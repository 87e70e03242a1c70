/*
 * Keeps one shared store of persisted settings, Bluetooth devices and per-item extra data, loading
 * each setting from the saved key-value list or falling back to a default. The private constructor
 * builds the database-backed lists and three handlers over the same key-value list, then resolves
 * the expansion archive version and library path. Callers then run FirstInit to read package and
 * device info, then SecondInit to load misc, main and manual-cooking settings, menu items, BLE
 * hooks and usage statistics. FirstInit must come first because the app-version check in
 * SecondInit compares against the version it reads. After that the instance serves lookups and
 * edits of stored and discovered Bluetooth devices, and keeps variant data, cook-item data and the
 * favourites tree in step.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using Telladex.Models;
using Telladex.Models.SQLiteTables;
using Telladex.Communication;
using Telladex.Core.I18n;
using Telladex.Core;
using static Telladex.Core.I18n.Texts;
using static Telladex.Core.CommonConsts;
using Telladex.Core.Settings;
using Telladex.Helpers;

using SolbeNor;

using DM_Control;

namespace Telladex.DataAccess
{
	/// <summary>
	/// Singleton: the constructor is private and the only instance is created eagerly in the static
	/// field initializer, so all callers share the same lists and settings objects.
	/// </summary>
	public sealed class TelladexRepository
	{
		private static TelladexRepository    _instance = new TelladexRepository();
		/// <summary>
		/// Set to true only at the end of SecondInit, so it reports that settings, menu items, BLE
		/// hooks and usage statistics have all been loaded.
		/// </summary>
		private static bool                    _isInitialized = false;

		/// <summary>
		/// Static copy of the active language code, set while main settings load and refreshed by
		/// the language change handler, so code without the instance can read it.
		/// </summary>
		public static string Langcode;

		/// <summary>
		/// Guard flag so InitBLE subscribes to the BLE manager events only once, even if called
		/// again.
		/// </summary>
		private bool                                            _isBLEInitialized;
		/// <summary>
		/// Guard flag so the analytics session is started at most once, whether triggered at
		/// startup or later by the usage-statistics setting changing.
		/// </summary>
		private bool                                            _isXamarinInsightsInitialized;

		public List<MenuItem>													MenuItems;

		// stored and read from database. keys are default class names
		private StorableKeyValueHandler<SettingKindDict> 		_mainSettings;
		/// <summary>
		/// Both this handler and _mainSettings and _storedMiscSettings wrap the same
		/// _listSavedKeyValues, so all three groups of settings persist into one key-value table.
		/// </summary>
		private StorableKeyValueHandler<SettingKind> 			_cookManualSettings;
		private StorableKeyValueHandler<StorableKeyValue>		_storedMiscSettings;
		/// <summary>
		/// Backing list of all saved key-value pairs; every Initialize* method searches it by key
		/// to decide between a stored value and a default.
		/// </summary>
		private DBList<KeyValue> 								_listSavedKeyValues;
		private DBTable<KeyValue> 						      	_tableSavedKeyValues;

		/// <summary>
		/// Devices the user has stored; entries are flagged as deleted rather than removed, so a
		/// re-found device can be revived with its custom name.
		/// </summary>
		private DBList<BLEDevice> 								_listBLEDevice;
		private DBTable<BLEDevice> 							  	_tableBLEDevice;

		/// <summary>
		/// Per-variant saved duration and temperature, keyed by the variant ID.
		/// </summary>
		private DBList<VariantExtraData> 								_listSavedVariantExtraData;
		private DBTable<VariantExtraData> 							  	_tableSavedVariantExtraData;

		/// <summary>
		/// Per-cook-item favourite flag, keyed by the cook item ID.
		/// </summary>
		private DBList<CookItemExtraData>						_listSavedCookItemExtraData;
		private DBTable<CookItemExtraData>						_tableSavedCookItemExtraData;

		// Main Settings
		private AppLanguage										_language;
		private Altitude 										_altitude;
		private TemperatureUnit									_temperatureType;
		private StoveType 										_stoveType;
		private StoveLevels										_stoveLevels;
		private StoveBoost										_stoveBoost;
		private SettingPotSize									_potsize;
		private NotifySound										_sound;
		/// <summary>
		/// Holds the identifier of the selected stored device; its choices are filled from
		/// _listBLEDevice and extended by StoreOrUpdateBLEDevice.
		/// </summary>
		private TelladexDevice									_settingTelladexDevice;

		// not stored in database
		private List<BLEDevice>									_discoveredDevices;

		// Cook Manual Settings
		private ManualDuration 									_duration;
		private ManualSteamRelease 							_steamRelease;
		private ManualFoodKind 								_foodKind;
		private ManualTemperature 								_temperature;
		private ManualSieve 									_sieve;
		private ManualFoodAmount 								_foodAmount;
		private ManualVolumeFactor 							_volumeFactor;

		// Version
		private string                                          _currentVersion;
		/// <summary>
		/// These version and device fields stay null until FirstInit fills them.
		/// </summary>
		private string                                          _currentBuildNumber;
		private string                                          _currentVersionBundle;
		private string                                          _currentOSVersion;
		private string                                          _currentDeviceName;
		private string                                          _currentDeviceKind;


		// events
		public event EventHandler<string>						AppUpdated      	= delegate { };
		/// <summary>
		/// Initialised with empty delegates so Invoke never meets a null handler list.
		/// </summary>
		public event EventHandler 								DuroLibFavoritesChanged = delegate { };
		/// <summary>
		/// Gets an empty handler in the constructor for the same reason; the argument is the newly
		/// found device, or null when the list was cleared.
		/// </summary>
		public event EventHandler<BLEDevice>					FoundBLEDevicesChanged;

		// other settings
		private StorableKeyValue									_uuid;
		/// <summary>
		/// Created in SecondInit, not in InitializeMiscSettings; its change handler can start
		/// analytics.
		/// </summary>
		private UsageStats 											_allowUsageStats;
		private StorableKeyValue									_introShown;
		/// <summary>
		/// Chosen in InitializeBeforeDuroLib from the storage location check, selecting the bundled
		/// or the downloaded library path.
		/// </summary>
		private StorableKeyValue									_lastDuroLibPath;
		private StorableKeyValue									_lastExpansionZipVersion;
		private StorableKeyValue									_controllerLoggingEnabled;

		/// <summary>
		/// Order matters: the tables must exist before their lists, and the lists before the
		/// handlers that wrap them, since each is passed to the next constructor.
		/// </summary>
		private TelladexRepository()
		{
			_isBLEInitialized = false;
			_isXamarinInsightsInitialized = false;

			MenuItems = new List<MenuItem>();
			// Empty subscriber so FoundBLEDevicesChanged.Invoke in the BLE handlers does not throw
			// when nobody has subscribed.
			FoundBLEDevicesChanged += (a, b) => { };

			_tableSavedKeyValues = new DBTable<KeyValue>();
			_listSavedKeyValues = new DBList<KeyValue>(_tableSavedKeyValues);

			_tableBLEDevice = new DBTable<BLEDevice>();
			_listBLEDevice = new DBList<BLEDevice>(_tableBLEDevice);

			_tableSavedVariantExtraData = new DBTable<VariantExtraData>();
			_listSavedVariantExtraData = new DBList<VariantExtraData>(_tableSavedVariantExtraData);

			_tableSavedCookItemExtraData = new DBTable<CookItemExtraData>();
			_listSavedCookItemExtraData = new DBList<CookItemExtraData>(_tableSavedCookItemExtraData);

			_mainSettings = new StorableKeyValueHandler<SettingKindDict>(_listSavedKeyValues);
			_cookManualSettings = new StorableKeyValueHandler<SettingKind>(_listSavedKeyValues);
			_storedMiscSettings = new StorableKeyValueHandler<StorableKeyValue>(_listSavedKeyValues);

			// Runs during static initialisation, before FirstInit and SecondInit, so the archive
			// version and library path are known before DuroLib.Instance.Instantiate is called in
			// SecondInit.
			InitializeBeforeDuroLib();
		}

		/// <summary>
		/// Returns the eagerly created singleton; touching it runs the constructor and
		/// InitializeBeforeDuroLib.
		/// </summary>
		public static TelladexRepository Instance { get { return _instance; } }

		public static bool IsInitialized { get { return _isInitialized; } }

		public StorableKeyValueHandler<SettingKindDict> StoredMainSettings { get { return _mainSettings; } }
		public StorableKeyValueHandler<SettingKind> StoredCookManualSettings { get { return _cookManualSettings; } }
		public StorableKeyValueHandler<StorableKeyValue> StoredMiscSettings { get { return _storedMiscSettings; } }

		public string CurrentVersion { get { return _currentVersion; } }
		public string CurrentBuildNumber { get { return _currentBuildNumber; } }
		public string CurrentVersionBundle { get { return _currentVersionBundle; } }
		public string CurrentOSVersion { get { return _currentOSVersion; } }
		public string CurrentDeviceName { get { return _currentDeviceName; } }
		public string CurrentDeviceKind { get { return _currentDeviceKind; } }

		public AppLanguage Language { get { return _language; } }
		public TemperatureUnit TemperatureType { get { return _temperatureType; } }
		public Altitude Altitude { get { return _altitude; } }
		public StoveLevels StoveLevels { get { return _stoveLevels; } }
		public StoveBoost StoveBoost { get { return _stoveBoost; } }
		public StoveType StoveType { get { return _stoveType; } }
		public TelladexDevice TelladexDevice { get { return _settingTelladexDevice; } }
		public SettingPotSize Potsize { get { return _potsize; } }
		public NotifySound Sound { get { return _sound; } }
		public ManualTemperature ManualTemperature { get { return _temperature; } }
		public ManualDuration ManualDuration { get { return _duration; } }
		public ManualSteamRelease ManualSteamRelease { get { return _steamRelease; } }
		public ManualFoodKind ManualFoodKind { get { return _foodKind; } }
		public ManualSieve ManualSieve { get { return _sieve; } }
		public ManualFoodAmount ManualFoodAmount { get { return _foodAmount; } }
		public ManualVolumeFactor ManualVolumeFactor { get { return _volumeFactor; } }

		public StorableKeyValue UUID { get { return _uuid; } }
		public UsageStats AllowUsageStatistics { get { return _allowUsageStats; } }
		public StorableKeyValue IntroShown { get { return _introShown; } }
		public StorableKeyValue ControllerLoggingEnabled { get { return _controllerLoggingEnabled; } }

		public StorableKeyValue LastDuroLibPath { get { return _lastDuroLibPath; } }
		public StorableKeyValue LastExpansionZipVersion {get { return _lastExpansionZipVersion; }}

		/// <summary>
		/// Null until SecondInit creates the list.
		/// </summary>
		public List<BLEDevice> DiscoveredDevices { get { return _discoveredDevices; } }
		public DBList<BLEDevice> StoredDevices { get { return _listBLEDevice; } }

		/// <summary>
		/// Loads the stored expansion archive version (defaulting to the current one), lets the
		/// storage check force it back to the current version, then picks the library path.
		/// </summary>
		private void InitializeBeforeDuroLib ()
		{
			int k = 0;
			// IndexOf with a key-only KeyValue finds the saved entry for that key; -1 means
			// nothing has been stored yet.
			k = _listSavedKeyValues.IndexOf (new KeyValue (CommonConsts.DBKeys.LAST_EXP_ZIP_VERSION));
			if (k == -1) {
				_lastExpansionZipVersion = new StorableKeyValue(new KeyValuePair<string, string>(CommonConsts.DBKeys.LAST_EXP_ZIP_VERSION, AndroidConsts.ExpansionVersion.ToString()));
			} else {
				_lastExpansionZipVersion = new StorableKeyValue((new KeyValuePair<string, string>(CommonConsts.DBKeys.LAST_EXP_ZIP_VERSION, _listSavedKeyValues[k].Value)));
			}
			// Registering with the change-event handler ties later Value changes to the saved
			// key-value list.
			_storedMiscSettings.AddStorableKeyValueWithChangeEvent (_lastExpansionZipVersion);

			bool useForce = false;
			// The storage check reports where the library data lives and, through useForce,
			// whether the stored archive version must be reset.
			DuroLibStorageLocation location = SolbeNor.Utils.CheckStorageLocation (out useForce, false);
			if (useForce) {
				// for some reason the expansion.zip main version has changed, which requires re-downloading the expansion-file-set
				_lastExpansionZipVersion.Value = AndroidConsts.ExpansionVersion.ToString();
			}

			// ASSET selects the initial bundled library path; any other location selects the
			// downloaded one.
			if (location == DuroLibStorageLocation.ASSET) {
				_lastDuroLibPath = new StorableKeyValue(new KeyValuePair<string, string>(CommonConsts.DBKeys.LAST_DUROLIB_PATH, CommonConsts.JSON.LOCAL_LIB_INITIAL));
			} else {
				_lastDuroLibPath = new StorableKeyValue(new KeyValuePair<string, string>(CommonConsts.DBKeys.LAST_DUROLIB_PATH, CommonConsts.JSON.LOCAL_LIB_DOWNLOADED));
			}
			_storedMiscSettings.AddStorableKeyValueWithChangeEvent (_lastDuroLibPath);
		}

		/// <summary>
		/// Builds each main setting from its saved value or its default and registers it with
		/// _mainSettings; the keys are the setting type names.
		/// </summary>
		private void InitializeMainSettings ()
		{
			int k = 0;

			// === Language ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(AppLanguage).ToString()));
			// A missing or blank stored language counts as unset, so the best language code for
			// the device is used instead.
			if (k == -1 || string.IsNullOrWhiteSpace(_listSavedKeyValues[k].Value)) {
				// use from device
				Langcode = LangChoose.BestCaseLangCode;
				_language = new AppLanguage(Langcode);
			} else {
				Langcode = _listSavedKeyValues[k].Value;
				_language = new AppLanguage (_listSavedKeyValues[k].Value);
			}
			_mainSettings.AddStorableKeyValueWithChangeEvent (_language);

			// Attached after registration, so the initial load does not fire it; each later change
			// updates the static Langcode and reloads DuroLib texts in the new language.
			_language.SettingChanged += (object sender, KeyValuePair <string, string> val) => 
			{
				Langcode = _language.Value;
				DuroLib.Instance.LoadLanguage(_language.Value, false);
			};

			// === Altitude ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(Altitude).ToString()));
			if (k == -1)
				_altitude = new Altitude (CommonConsts.DefaultSettings.ALTITUDE.ToString());
			else
				_altitude = new Altitude (_listSavedKeyValues[k].Value);
			_mainSettings.AddStorableKeyValueWithChangeEvent (_altitude);

			// === Temperature Unit ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(TemperatureUnit).ToString()));
			if (k == -1)
				_temperatureType = new TemperatureUnit (CommonConsts.DefaultSettings.TEMPERATURETYPE);
			else
				_temperatureType = new TemperatureUnit (_listSavedKeyValues[k].Value);
			_mainSettings.AddStorableKeyValueWithChangeEvent (_temperatureType);

			// === Stove Type ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(StoveType).ToString()));
			if (k == -1)
				_stoveType = new StoveType (CommonConsts.DefaultSettings.STOVETYPE);
			else
				_stoveType = new StoveType (_listSavedKeyValues[k].Value);
			_mainSettings.AddStorableKeyValueWithChangeEvent (_stoveType);

			// Leaving induction resets boost to its default, so a boost value only survives while
			// the stove kind is induction. _stoveBoost is assigned further down but before any
			// change can fire.
			_stoveType.SettingChanged += (sender, e) =>
			{
				if ((StoveKind)_stoveType != StoveKind.Induction)
					_stoveBoost.Value = DefaultSettings.STOVEBOOST;
			};

			// === Stove Temperature Levels ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(StoveLevels).ToString()));
			// The numeric default is stored as text, because every setting here is built from a
			// string value.
			if (k == -1)
				_stoveLevels = new StoveLevels (CommonConsts.DefaultSettings.STOVELEVELS.ToString());
			else
				_stoveLevels = new StoveLevels (_listSavedKeyValues[k].Value);
			_mainSettings.AddStorableKeyValueWithChangeEvent (_stoveLevels);

			// === Stove Boost Power Levels ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(StoveBoost).ToString()));
			if (k == -1)
				_stoveBoost = new StoveBoost (CommonConsts.DefaultSettings.STOVEBOOST);
			else
				_stoveBoost = new StoveBoost (_listSavedKeyValues[k].Value);
			_mainSettings.AddStorableKeyValueWithChangeEvent (_stoveBoost);

			// === Telladex Device ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(TelladexDevice).ToString()));
			// The device setting's choices come from the stored BLE devices; with no saved
			// selection the empty string is passed as the selected identifier.
			if (k == -1)
				_settingTelladexDevice = new TelladexDevice (TelladexDevice.LoadBluetoothDevices(_listBLEDevice), "");
			else
				_settingTelladexDevice = new TelladexDevice (TelladexDevice.LoadBluetoothDevices(_listBLEDevice), _listSavedKeyValues[k].Value);
			_mainSettings.AddStorableKeyValueWithChangeEvent (_settingTelladexDevice);          

			// === Pot Size ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(SettingPotSize).ToString()));
			if (k == -1)
				_potsize = new SettingPotSize(CommonConsts.DefaultSettings.POTSIZE);
			else
				_potsize = new SettingPotSize(_listSavedKeyValues[k].Value);
			_mainSettings.AddStorableKeyValueWithChangeEvent (_potsize);

			// === Sound ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(NotifySound).ToString()));
			if (k == -1)
				_sound = new NotifySound(CommonConsts.DefaultSettings.SOUND);
			else
				_sound = new NotifySound(_listSavedKeyValues[k].Value);
			_mainSettings.AddStorableKeyValueWithChangeEvent (_sound);
		}

		/// <summary>
		/// Loads the manual-cooking settings from saved values or DefaultsCookManual and registers
		/// them with _cookManualSettings. RevertCookManualSettings writes the same defaults back.
		/// </summary>
		private void InitializeCookManualSettings ()
		{
			int k = 0;

			// === Volume Factor ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(ManualVolumeFactor).ToString())); 
			// The volume factor is loaded here but not passed to
			// AddStorableKeyValueWithChangeEvent, unlike the other manual settings.
			if (k == -1)
				_volumeFactor = new ManualVolumeFactor (CommonConsts.DefaultsCookManual.VOLUMEFACTOR.ToString());
			else
				_volumeFactor = new ManualVolumeFactor (_listSavedKeyValues[k].Value);

			// == Duration ==
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(ManualDuration).ToString())); 
			if (k == -1)
				_duration = new ManualDuration ((CommonConsts.DefaultsCookManual.DURATION).ToString());
			else
				_duration = new ManualDuration (_listSavedKeyValues[k].Value);
			_cookManualSettings.AddStorableKeyValueWithChangeEvent (_duration);

			// === Temperature ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(ManualTemperature).ToString())); 
			if (k == -1)
				_temperature = new ManualTemperature (CommonConsts.DefaultsCookManual.TEMPERATURE.ToString());
			else
				_temperature = new ManualTemperature (_listSavedKeyValues[k].Value);
			_cookManualSettings.AddStorableKeyValueWithChangeEvent (_temperature);

			// == Food Kind ==
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(ManualFoodKind).ToString())); 
			if (k == -1)
				_foodKind = new ManualFoodKind (CommonConsts.DefaultsCookManual.STYLEOFFOOD);
			else
				_foodKind = new ManualFoodKind (_listSavedKeyValues[k].Value);
			_cookManualSettings.AddStorableKeyValueWithChangeEvent (_foodKind);

			// == Sieve ==
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(ManualSieve).ToString())); 
			if (k == -1)
				_sieve = new ManualSieve (CommonConsts.DefaultsCookManual.SIEVE);
			else
				_sieve = new ManualSieve (_listSavedKeyValues[k].Value);
			_cookManualSettings.AddStorableKeyValueWithChangeEvent (_sieve);

			// The sieve hint is built with empty key and text and added without a change event, so
			// it sits in the handler's collection with nothing to load or save for it.
			ManualSieveHint hint = new ManualSieveHint("", new I18nString("", new object[]{}), CommonConsts.Images.Settings.LIQUID);
			_cookManualSettings.AddStorableKeyValue(hint);

			// == Food Amount ==
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(ManualFoodAmount).ToString())); 
			if (k == -1)
				_foodAmount = new ManualFoodAmount (CommonConsts.DefaultsCookManual.FOODAMOUNT);
			else
				_foodAmount = new ManualFoodAmount (_listSavedKeyValues[k].Value);
			_cookManualSettings.AddStorableKeyValueWithChangeEvent (_foodAmount);

			// == Steam Release ==
			k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(ManualSteamRelease).ToString())); 
			if (k == -1)
				_steamRelease = new ManualSteamRelease (CommonConsts.DefaultsCookManual.STEAMRELEASE);
			else
				_steamRelease = new ManualSteamRelease (_listSavedKeyValues[k].Value);
			_cookManualSettings.AddStorableKeyValueWithChangeEvent (_steamRelease);
		}

		/// <summary>
		/// Handles the app version check, UUID, intro flag and controller logging flag; relies on
		/// FirstInit having set _currentVersion.
		/// </summary>
		private void InitializeMiscSettings ()
		{
			int k = 0;

			// === App Version ===
			// special case where the keyvalue is stored directly in list, because the constructor would get instantiated
			// in both android context and app context. due to _storedMiscSettings next raise would be called in 
			// different threads (with android, without app), so the k-th entry might not be the intended one.
			k = _listSavedKeyValues.IndexOf (new KeyValue (DBKeys.APP_VERSION));
			// First run: the current version is written directly, so no update is reported.
			if (k == -1) {
				KeyValue newAppVersion = new KeyValue (DBKeys.APP_VERSION);
				newAppVersion.Value = _currentVersion;
				_listSavedKeyValues.Add (newAppVersion);
			} else {
				// Example: stored "1.2" and current "1.3" differ, so AppUpdated gets "1.2" and the
				// stored entry is overwritten with "1.3" and saved through ManualUpdate.
				if (!_listSavedKeyValues [k].Value.Equals (_currentVersion)) {
					// app update!
					AppUpdated.Invoke (this, _listSavedKeyValues [k].Value);
					_listSavedKeyValues [k].Value = _currentVersion;
					_listSavedKeyValues.ManualUpdate (_listSavedKeyValues [k]);
				}
			}

			// === UUID ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (DBKeys.UUID));
			// A new random GUID is generated once and added straight to the list; later runs read
			// it back, so the ID stays fixed per installation.
			if (k == -1) {
				_uuid = new StorableKeyValue(new KeyValuePair<string, string>(DBKeys.UUID, System.Guid.NewGuid().ToString()));
				_listSavedKeyValues.Add ((KeyValue)_uuid);
			} else {
				_uuid = new StorableKeyValue(new KeyValuePair<string, string>(DBKeys.UUID, _listSavedKeyValues[k].Value));
			}

			// === Introduction shown yet? ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (DBKeys.INTRO_WIZARD));
			if (k == -1) {
				// Default is the text form of false, so until the intro runs the stored value is
				// false.
				_introShown = new StorableKeyValue (new KeyValuePair<string, string> (DBKeys.INTRO_WIZARD, false.ToString ()));
			} else {
				_introShown = new StorableKeyValue (new KeyValuePair<string, string> (DBKeys.INTRO_WIZARD, _listSavedKeyValues [k].Value));
			}
			_storedMiscSettings.AddStorableKeyValueWithChangeEvent (_introShown);

			// === Controller Logging enabled? ===
			k = _listSavedKeyValues.IndexOf (new KeyValue (DBKeys.CONTROLLER_LOGGING_ENABLED));
			if (k == -1) {
				_controllerLoggingEnabled = new StorableKeyValue (new KeyValuePair<string, string> (DBKeys.CONTROLLER_LOGGING_ENABLED, false.ToString ()));
			} else {
				_controllerLoggingEnabled = new StorableKeyValue (new KeyValuePair<string, string> (DBKeys.CONTROLLER_LOGGING_ENABLED, _listSavedKeyValues [k].Value));
			}
			_storedMiscSettings.AddStorableKeyValueWithChangeEvent (_controllerLoggingEnabled);
		}

		/// <summary>
		/// Adds the five fixed menu entries in display order; each has a localised text key, a
		/// fallback text, an icon and a menu identifier.
		/// </summary>
		private void InitializeMenuItems ()
		{
			MenuItems.Add(new MenuItem(new I18nString(Texts.General.Search, "Suche"), CommonConsts.Images.Menu.SEARCH, CommonConsts.MenuItems.SEARCH));
			MenuItems.Add(new MenuItem(new I18nString(Texts.General.Info, "Info"), CommonConsts.Images.Menu.INFO, CommonConsts.MenuItems.INFO));
			MenuItems.Add(new MenuItem(new I18nString(Texts.General.Settings, "Einstellungen"), CommonConsts.Images.Menu.SETTINGS, CommonConsts.MenuItems.SETTINGS));
			MenuItems.Add(new MenuItem(new I18nString(Texts.General.CookManualVerbose, "Manuelles Kochen"), CommonConsts.Images.Menu.COOK_MANUAL, CommonConsts.MenuItems.COOK_MANUAL));
			MenuItems.Add(new MenuItem(new I18nString(Texts.General.LorriTor, "Rendavio Melvemex Web"), CommonConsts.Images.Menu.KUHNRIKONWEB, CommonConsts.MenuItems.WEB));
		}

		/// <summary>
		/// Starts the analytics session, identifies the user by the stored UUID and device name,
		/// and tracks one app-start event with locale, app language, app version, controller
		/// version and UUID.
		/// </summary>
		private void InitXamarinInsights ()
		{
			if (!_isXamarinInsightsInitialized) {
				// Set before the calls, so a re-entrant or repeated call cannot start a second
				// session.
				_isXamarinInsightsInitialized = true;

				string APIKey = "YOUR_INSIGHTS_API_KEY";

				Xamarin.Insights.Initialize(APIKey, Android.App.Application.Context, false);
				// The UUID setting is cast to string for the session ID; UUID must already exist,
				// which holds because InitializeMiscSettings runs before this in SecondInit.
				string sid = (string)Instance.UUID;
				Dictionary<string, string> userInfo = new Dictionary<string, string>();
				userInfo.Add (CommonConsts.Insights.DEVICE_NAME, _currentDeviceName);
				userInfo.Add ("name", (string)Instance.UUID);
				Xamarin.Insights.Identify(sid, userInfo);

				string eventID = CommonConsts.Insights.TrackID.APP_START;

				// A new dictionary is created for the start event so its fields are kept apart
				// from the identify call.
				userInfo = new Dictionary<string, string>();
				userInfo.Add (CommonConsts.Insights.LOCALE, System.Globalization.CultureInfo.CurrentCulture.Name);
				userInfo.Add (CommonConsts.Insights.APP_LOCALE, Instance.Language.Value);
				userInfo.Add (CommonConsts.Insights.APP_VERSION, Instance.CurrentVersion);
				userInfo.Add (CommonConsts.Insights.CONTROLLER_VERSION, DM_Control.DM_Control.VERSION_STRING);
				userInfo.Add (CommonConsts.Insights.UUID, (string)Instance.UUID);
				Xamarin.Insights.Track(eventID, userInfo);
			}
		}

		/// <summary>
		/// Reads version name, version code, package name, OS release, model and product from
		/// Android; call before SecondInit so the app version check has a value to compare.
		/// </summary>
		public void FirstInit()
		{
			PackageInfo pInfo = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);
			_currentVersion = pInfo.VersionName;
			_currentBuildNumber = pInfo.VersionCode.ToString();
			_currentVersionBundle = pInfo.PackageName;
			_currentOSVersion = Android.OS.Build.VERSION.Release;
			_currentDeviceName = Android.OS.Build.Model;
			_currentDeviceKind = Android.OS.Build.Product;
		}

		/// <summary>
		/// Runs the main startup sequence; the order keeps UUID and language loaded before
		/// analytics can use them.
		/// </summary>
		public void SecondInit ()
		{
			// main init of duro lib file and ble interface
			DuroLib.Instance.Instantiate ();

			// Misc settings load first so UUID and the app-version check are done before anything
			// else depends on them.
			InitializeMiscSettings ();
			InitializeMainSettings ();
			InitializeCookManualSettings ();
			InitializeMenuItems ();

			// Created before InitBLE because discovery events add to and clear this list.
			_discoveredDevices = new List<BLEDevice> ();
			InitBLE ();

			// === Usage Statistics ===
			int k = _listSavedKeyValues.IndexOf (new KeyValue (typeof(UsageStats).ToString()));
			// On first run the default is added directly to the saved list, then registered like
			// the other settings.
			if (k == -1) {
				_allowUsageStats = new UsageStats (CommonConsts.DefaultSettings.ALLOW_USAGE_STATS.ToString());
				_listSavedKeyValues.Add ((KeyValue)_allowUsageStats);
			} else {
				_allowUsageStats = new UsageStats (_listSavedKeyValues[k].Value);
			}
			_storedMiscSettings.AddStorableKeyValueWithChangeEvent (_allowUsageStats);

			// Turning statistics on later starts analytics then; turning them off does nothing
			// here, and the guard flag keeps a second start from happening.
			_allowUsageStats.SettingChanged += (sender, e) =>
			{
				if ((bool)_allowUsageStats)
					InitXamarinInsights ();
			};

			if ((bool)_allowUsageStats)
				InitXamarinInsights ();

			// Set last, so IsInitialized stays false if any earlier step throws.
			_isInitialized = true;
		}

		/// <summary>
		/// Initialize stored list of devices and make the first ble scan
		/// </summary>
		public void InitBLE ()
		{
			// Subscribes only once; calling again leaves the existing handlers in place.
			if (!_isBLEInitialized)
			{
				BLEManager.Instance.BLEDeviceDiscovered += (sender, e) =>
				{
					// Each discovery event is turned into a new BLEDevice carrying the identifier,
					// name, native handle and signal strength.
					BLEDevice dev = new BLEDevice(e.PeripheralIdentifier, e.PeripheralName, e.PeripheralObject);
					dev.RSSI = e.AdvertisingRSSI;
					if (!_discoveredDevices.Contains(dev))
					{
						// If the device was stored before, the stored instance is kept in the
						// discovered list, so its custom name and flags stay shared with the
						// stored list.
						var entry = _listBLEDevice.Where (b => (b.PeripheralIdentifier == dev.PeripheralIdentifier));
						if (entry.Any ())
						{
							BLEDevice storedDev = entry.First ();
							// override peripheral object handle
							storedDev.PeripheralObject = dev.PeripheralObject;
							_discoveredDevices.Add (storedDev);
						}
						else
						{
							_discoveredDevices.Add (dev);
						}
						// The event passes the new instance from this discovery, even when the
						// stored instance is the one put in the list.
						FoundBLEDevicesChanged.Invoke (this, dev);
					}
				};

				BLEManager.Instance.BLEStateChange += (sender, e) => 
				{ 
					// A new scan clears the discovered list and signals the reset with a null
					// device.
					if (e.StateTransition == BLEManager.BLE_STATE_TRANSITION.START_SCANNING)
					{
						_discoveredDevices.Clear();
						FoundBLEDevicesChanged.Invoke (this, null);
					}
					// When the system reports Bluetooth powered on, a scan starts at once.
					if (e.StateTransition == BLEManager.BLE_STATE_TRANSITION.SYSTEM_MANAGED && 
						e.CurrentState == BLEManager.BLE_STATE.POWERED_ON)
					{
						BLEManager.Instance.Scan();
					}
				};

				_isBLEInitialized = true;
			}
		}

		/// <summary>
		/// Reverts the cook manual settings to their default value.
		/// </summary>
		public void RevertCookManualSettings ()
		{
			_duration.Value = CommonConsts.DefaultsCookManual.DURATION.ToString ();
			_temperature.Value = CommonConsts.DefaultsCookManual.TEMPERATURE.ToString ();
			_steamRelease.Value = CommonConsts.DefaultsCookManual.STEAMRELEASE;
			_foodKind.Value = CommonConsts.DefaultsCookManual.STYLEOFFOOD;
			_sieve.Value = CommonConsts.DefaultsCookManual.SIEVE;
			_foodAmount.Value = CommonConsts.DefaultsCookManual.FOODAMOUNT;
			_volumeFactor.Value = CommonConsts.DefaultsCookManual.VOLUMEFACTOR.ToString ();
		}

		/// <summary>
		/// Stores or updates a bluetooth device.
		/// </summary>
		/// <returns>the index of the stored element in the ble device list</returns>
		/// <param name="dev">the bluetooth device to be added or updated</param>
		public int StoreOrUpdateBLEDevice (BLEDevice dev)
		{
			// Adds a new device or refreshes an existing one, and keeps the device setting's
			// choices in step with the stored list.
			int k = _listBLEDevice.IndexOf (dev);
			// Marked on the passed-in object, so for an existing entry the flag lands on the
			// caller's instance, not on the stored one.
			dev.ShortlySeen = true;
			if (k != -1)
			{
				_listBLEDevice [k].PeripheralObject = dev.PeripheralObject;
				// A device that was flagged deleted and is stored again is revived, saved, and
				// offered again in the device setting.
				if (_listBLEDevice [k].DeviceDeleted) {
					_listBLEDevice [k].DeviceDeleted = false;
					_listBLEDevice.ManualUpdate (_listBLEDevice[k]);
					_settingTelladexDevice.AddSettingValue (_listBLEDevice[k].PeripheralIdentifier, new I18nString(_listBLEDevice[k].PeripheralCustomName));
				}
				return k;
			}
			else
			{
				// Only applies when the list is empty: a device whose custom name equals its
				// hardware name gets the suffix " 1", e.g. "Pot" becomes "Pot 1".
				if (dev.PeripheralCustomName == dev.PeripheralName && _listBLEDevice.Count == 0)
					dev.PeripheralCustomName = dev.PeripheralCustomName + " " + (_listBLEDevice.Count + 1);
				_listBLEDevice.Add (dev);
				_settingTelladexDevice.AddSettingValue (dev.PeripheralIdentifier, new I18nString(dev.PeripheralCustomName));
				// The first stored device becomes the selected one automatically; later additions
				// leave the selection alone.
				if (_listBLEDevice.Count == 1)
					_settingTelladexDevice.Value = dev.PeripheralIdentifier;
				// The new device was appended, so its index is Count - 1, e.g. 0 for the first
				// device.
				return _listBLEDevice.Count - 1;
			}
		}

		/// <summary>
		/// Gets a stored BLEDevice by its PeripheralIndentifier attribute.
		/// </summary>
		/// <returns>The stored BLEDevice. Null if not found.</returns>
		public BLEDevice GetStoredBLEDevice(string identifier)
		{
			// Returns the first stored device with the identifier, including ones flagged as
			// deleted.
			var found = _listBLEDevice.Where (dev =>  dev.PeripheralIdentifier == identifier);
			if (found.Any ())
			{
				return found.First ();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets a found BLEDevice (just) by its PeripheralIndentifier attribute.
		/// </summary>
		/// <returns>The found BLEDevice. Null if not found.</returns>
		public BLEDevice GetDiscoveredBLEDevice(string identifier)
		{
			// Searches only the current scan's list, which SecondInit creates; before that this
			// throws on the null list.
			var found = _discoveredDevices.Where (dev =>  dev.PeripheralIdentifier == identifier);
			if (found.Any ())
			{
				return found.First ();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Flags a BLEDevice entry as removed. If the device is of interrest, it should be stored again.
		/// </summary>
		/// <returns><c>true</c>, if device was found, <c>false</c> otherwise.</returns>
		public bool RemoveBLEDevice(string pid)
		{
			// A key-only BLEDevice is used as the search probe for IndexOf; the entry stays in the
			// list and is only flagged and saved.
			int index = _listBLEDevice.IndexOf (new BLEDevice(pid));
			if (index == -1)
				return false;
			else
			{
				_listBLEDevice[index].DeviceDeleted = true;
				_listBLEDevice.ManualUpdate (_listBLEDevice[index]);
				return true;
			}
		}

		/// <summary>
		/// Renames a BLEDevice entry.
		/// </summary>
		/// <returns><c>true</c>, if BLE device was renamed, <c>false</c> otherwise.</returns>
		public bool RenameBLEDevice (string pid, string title)
		{
			// Renames the stored entry found by identifier and saves it; it does not touch the
			// label already added to the device setting.
			int index = _listBLEDevice.IndexOf (new BLEDevice(pid));
			if (index == -1)
				return false;
			else
			{
				_listBLEDevice[index].PeripheralCustomName = title;
				_listBLEDevice.ManualUpdate (_listBLEDevice[index]);
				return true;
			}
		}

		/// <summary>
		/// Resolves the selected identifier to a stored device; null if no stored device matches.
		/// </summary>
		public BLEDevice SelectedBLEDevice { get { return GetStoredBLEDevice (_settingTelladexDevice.Value); } }

		/// <summary>
		/// Saves the variant extra data (duration and temperature), if present. Else, old data gets updated.
		/// </summary>
		/// <param name="v">variant item</param>
		/// <param name="duration">duration</param>
		/// <param name="temperature">temperature</param>
		public void SaveVariantExtraData(DuroLibVariantItem v, TimeSpan? duration, float? temperature)
		{
			// Items without an ID are ignored, since the ID is the lookup key.
			if (string.IsNullOrWhiteSpace (v.ID))
				return;
			// Durations are saved as whole seconds: 1 min 30.7 s becomes 90, because the cast
			// drops the fraction.
			var result = _listSavedVariantExtraData.Where (x => x.ID.Equals(v.ID));
			if (!result.Any ()) {
				if (duration.HasValue)
					_listSavedVariantExtraData.Add (new VariantExtraData(v.ID, (int)duration.Value.TotalSeconds, temperature));
				else
					_listSavedVariantExtraData.Add (new VariantExtraData(v.ID, null, temperature));
			} else {
				// On update, a null argument keeps the old value, so a caller can change only the
				// duration or only the temperature.
				VariantExtraData sv = result.First ();
				if (duration.HasValue)
					sv.Duration = (int)duration.Value.TotalSeconds;
				if (temperature.HasValue)
					sv.Temperature = temperature;
				_listSavedVariantExtraData.ManualUpdate (sv);
			}
		}

		/// <returns><c>true</c>, if a data existed, <c>false</c> otherwise.</returns>
		/// <param name="v">variant item</param>
		/// <param name="duration">duration (null if not found)</param>
		/// <param name="temperature">temperature (null if not found)</param>
		public bool LoadVariantExtraData(DuroLibVariantItem v, out TimeSpan? duration, out float? temperature)
		{
			// Rebuilds the duration from seconds, e.g. 90 becomes 00:01:30; the temperature is
			// returned as stored, possibly null.
			var result = _listSavedVariantExtraData.Where (x => x.ID.Equals (v.ID));
			if (!result.Any ()) {
				duration = null;
				temperature = null;
				return false;
			} else {
				VariantExtraData sv = result.First ();
				if (sv.Duration.HasValue)
					duration = new TimeSpan (0, 0, sv.Duration.Value);
				else
					duration = null;
				temperature = sv.Temperature;
				return true;
			}
		}

		/// <summary>
		/// Deletes the variant extra data
		/// </summary>
		/// <param name="v">variant item</param>
		public void DeleteVariantExtraData(DuroLibVariantItem v)
		{
			// Removes the first record for the variant's ID; nothing happens when none exists.
			var result = _listSavedVariantExtraData.Where (x => x.ID.Equals (v.ID));
			if (result.Count () > 0) {
				VariantExtraData dv = result.First ();
				_listSavedVariantExtraData.Remove (dv);			
			}
		}

		/// <summary>
		/// Saves the cook item extra data, if present. Else, old data gets updated.
		/// </summary>
		/// <param name="c">cook item</param>
		/// <param name="isFav">if set to <c>true</c> is fav.</param>
		public void SaveCookItemExtraData(DuroLibCookItem c, bool isFav)
		{
			// Saves the favourite flag, then adds or removes the cook item in the matching
			// favourites category of the DuroLib tree.
			if (string.IsNullOrWhiteSpace (c.ID))
				return;
			var result = _listSavedCookItemExtraData.Where (x => x.ID.Equals(c.ID));
			if (!result.Any ()) {
				_listSavedCookItemExtraData.Add (new CookItemExtraData(c.ID, isFav));
			} else {
				CookItemExtraData sv = result.First ();
				sv.Favorite = isFav;	
				_listSavedCookItemExtraData.ManualUpdate (sv);
			}

			// Recipes use the recipe favourites category; every other kind uses the cook-time
			// favourites.
			var favNodes = (c.Kind == CookKind.RECIPE ? 
				DuroLib.Instance.FavoriteCategoryRecipes :
				DuroLib.Instance.FavoriteCategoryCookTimes);
			
			if (favNodes.Children != null)
			{
				// Matches nodes by reference to the same cook item object.
				var items = favNodes.Children.Where (x => x.Item == c);

				// A new favourite is added as a child of the category and the children are
				// re-sorted; nothing is added if the item is already there.
				if (isFav && !items.Any ())
				{
					var node = new TreeNode<DuroLibItem>(c, favNodes);
					favNodes.OrderChildren ();
				} else if (!isFav && items.Any ())
				{
					var node = items.First ().RemoveNode ();
				}
				// Raised whenever the category had children, even if neither branch changed the
				// tree.
				DuroLibFavoritesChanged.Invoke (this, null);
			}
			else
			{
				// With no children yet, a new favourite gets a node with the category as parent;
				// no change event is raised on this path.
				if (isFav)
				{
					var node = new TreeNode<DuroLibItem>(c, favNodes);
				}
			}
		}

		/// <returns><c>true</c>, if a data did exist, <c>false</c> otherwise.</returns>
		/// <param name="c">cook item</param>
		/// <param name="isFav">If set to <c>true</c> is fav.</param>
		public bool LoadCookItemExtraData(DuroLibCookItem c, out bool isFav)
		{
			// Reports whether a record exists; when none exists, isFav is false.
			var result = _listSavedCookItemExtraData.Where (x => x.ID.Equals (c.ID));
			if (!result.Any ()) {
				isFav = false;
				return false;
			} else {
				CookItemExtraData d = result.First ();
				isFav = d.Favorite;
				return true;
			}
		}

		/// <summary>
		/// Deletes the cook item extra data
		/// </summary>
		/// <param name="c">cook item</param>
		public void DeleteCookItemExtraData(DuroLibCookItem c)
		{
			// Deletes the saved record and also removes the item from its favourites category, if
			// it appears there.
			var result = _listSavedCookItemExtraData.Where (x => x.ID.Equals (c.ID));
			if (result.Any ()) {
				CookItemExtraData dv = result.First ();
				_listSavedCookItemExtraData.Remove (dv);
			}

			// Children is null while the favourites category has none.
			var favLists = (c.Kind == CookKind.RECIPE ?
				DuroLib.Instance.FavoriteCategoryRecipes.Children?.Where (x => x.Item == c) :
				DuroLib.Instance.FavoriteCategoryCookTimes.Children?.Where (x => x.Item == c));

			// favLists is null when the category has no children, and the null check skips removal
			// in that case.
			if (favLists != null && favLists.Any ()) {
				var node = favLists.First ().RemoveNode ();
				// Raised only when a favourite node was actually removed.
				DuroLibFavoritesChanged.Invoke (this, null);
			}
		}

		/// <summary>
		/// Gets an enumerator of favorite cook items
		/// </summary>
		public IEnumerator<CookItemExtraData> CookItemFavorites { get { return _listSavedCookItemExtraData.Where (x => x.Favorite == true).GetEnumerator (); } }
	}
}
