/*
 * Static helpers that decide where the bundled data library lives, load its JSON text and images
 * from there, and answer small device queries about API level, screen, charging state and file
 * modes. CheckStorageLocation sets the shared AndroidConsts.Instance.StorageLocation. It prefers
 * the downloaded root file, then the bundled asset, and only then unpacks the expansion zip
 * through ExtractZip. Every loader below switches on that value, so what they read depends on it
 * having been set first. Image loaders that fail fall back to a drawable resource looked up by the
 * same path name. The list adapter and fragment at the end show and edit manual cooking settings
 * held by the repository.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using Telladex.DataAccess;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Core.Settings;
using Telladex.Models;
using System.IO.Compression.Zip;
using System.IO;
using Android.Content.Res;
using System.Threading.Tasks;
using LinuxUtils;
using Newtonsoft.Json.Linq;

namespace SolbeNor
{
    public static class Utils
    {
        /// <summary>
        /// Raised with a percentage while ExtractZip unpacks; both places that raise it pass null
        /// as the sender.
        /// </summary>
        public static event EventHandler<int> ExtractZipProgress;

        /// <summary>
        /// True on API level 20 and below; IsNewerThanKitKat is its exact complement.
        /// </summary>
        public static bool IsKitKat { get { return (int)Build.VERSION.SdkInt <= 20; } }

        public static bool IsNewerThanKitKat { get { return (int)Build.VERSION.SdkInt > 20; } }

        /// <summary>
        /// Masks the configuration's screen layout down to its size bits, so other layout flags
        /// don't disturb comparisons with the size constants.
        /// </summary>
        public static ScreenLayout ScreenSize { get { return Android.App.Application.Context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask; } }

        public static bool IsCharging(Context context)
        {
            // Registering a null receiver for the sticky battery broadcast registers nothing and
            // only returns the last battery-changed intent.
            Intent batteryStatus = context.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged));
            // A missing extra yields -1, which matches none of the three power sources, so the
            // result is false.
            var plugged = (BatteryPlugged)batteryStatus.GetIntExtra(BatteryManager.ExtraPlugged, -1);
            return plugged == BatteryPlugged.Ac || plugged == BatteryPlugged.Usb || plugged == BatteryPlugged.Wireless;
        }

        public static Point VisibleFrame(Activity activity)
        {
            var size = new Point();
            // On API 20 and below the size leaves out system decorations such as the navigation
            // bar; newer levels report the full physical display.
            if (IsKitKat)
            {
                activity.WindowManager.DefaultDisplay.GetSize(size);
            }
            else
            {
                activity.WindowManager.DefaultDisplay.GetRealSize(size);
            }
            return size;
        }

        public static Android.Content.Res.Orientation CurrentOrientation { get { return Android.App.Application.Context.Resources.Configuration.Orientation; } }

        public static void SetCHMOD755(string path)
        {
            // 493 == octal 755
            Syscall.chmod(path, 493);
        }

        /// <summary>
        /// Asks for the expansion zip with AndroidConsts.ExpansionVersion as both the main and the
        /// patch version, building a new object on every read.
        /// </summary>
        public static ExpansionZipFile GetExpansionZip { get { return ApkExpansionSupport.GetApkExpansionZipFile(Application.Context, AndroidConsts.ExpansionVersion, AndroidConsts.ExpansionVersion); } }

        /// <summary>
        /// The same path string is taken as an asset name or as a file path depending on
        /// StorageLocation, so callers must build it for the current location.
        /// </summary>
        public static string LoadDuroJSONFile(string path)
        {
            switch (AndroidConsts.Instance.StorageLocation)
            {
                case DuroLibStorageLocation.ASSET:
                    using (var reader = new StreamReader(Application.Context.Assets.Open(path)))
                    {
                        return reader.ReadToEnd();
                    }
                case DuroLibStorageLocation.LOCAL_STORAGE:
                    return File.ReadAllText(path);
                default:
                    // Any location other than the two handled ends in NoDuroLibException.
                    throw new NoDuroLibException();
            }
        }

        public static DuroLibStorageLocation CheckStorageLocation(out bool zipExtracted, bool forceZip = false)
        {
            zipExtracted = false;
            if (forceZip)
            {
                ExtractZip();
                zipExtracted = true;
                // Local storage is taken only with its root file on disk, which ExtractZip writes
                // last; a failed extraction leaves the location found before.
                if (File.Exists(CommonConsts.JSON.LOCAL_LIB_DOWNLOADED + CommonConsts.JSON.ROOT_FILENAME))
                    AndroidConsts.Instance.StorageLocation = DuroLibStorageLocation.LOCAL_STORAGE;
                return AndroidConsts.Instance.StorageLocation;
            }
            // Without forcing, the downloaded root file wins; otherwise the bundled asset is
            // probed by opening and closing it, and only if that throws is the expansion zip
            // unpacked.
            if (!File.Exists(CommonConsts.JSON.LOCAL_LIB_DOWNLOADED + CommonConsts.JSON.ROOT_FILENAME))
            {
                try
                {
                    Application.Context.Assets.Open(CommonConsts.JSON.LOCAL_LIB_INITIAL + CommonConsts.JSON.ROOT_FILENAME).Dispose();
                    AndroidConsts.Instance.StorageLocation = DuroLibStorageLocation.ASSET;
                }
                catch (Exception)
                {
                    // zipExtracted reports that extraction was attempted; ExtractZip swallows its
                    // own errors, so the location may stay as it was when extraction fails.
                    zipExtracted = true;
                    ExtractZip();
                }
            }
            else
            {
                AndroidConsts.Instance.StorageLocation = DuroLibStorageLocation.LOCAL_STORAGE;
            }
            return AndroidConsts.Instance.StorageLocation;
        }

        /// <summary>
        /// Unpacks the APK expansion zip into the download folder. Every error, including an empty
        /// archive, ends in the empty catch, so callers never see an exception and must look at
        /// StorageLocation or the root file afterwards.
        /// </summary>
        public static void ExtractZip()
        {
            try
            {
                ExpansionZipFile zipFile = GetExpansionZip;

                ZipFileEntry[] entries = zipFile.GetAllEntries();

                // The images folder is created before the empty check, so it exists even when
                // extraction then gives up.
                if (!Directory.Exists(CommonConsts.JSON.LOCAL_LIB_DOWNLOADED + CommonConsts.JSON.LOCAL_IMAGES_SUBPATH))
                {
                    Directory.CreateDirectory(CommonConsts.JSON.LOCAL_LIB_DOWNLOADED + CommonConsts.JSON.LOCAL_IMAGES_SUBPATH);
                }

                if (entries.Length == 0)
                {
                    throw new NoDuroLibException();
                }

                // Progress starts at 0 before any entry is handled.
                if (ExtractZipProgress != null) {
                    ExtractZipProgress(null, 0);
                }

                int i = 0;

                foreach (ZipFileEntry entry in entries)
                {
                    using (ZipFile z = new ZipFile(entry.ZipFileName))
                    {
                        // Entries without an extension, such as directory entries, are not
                        // extracted but still count for progress.
                        if (System.IO.Path.HasExtension(entry.FilenameInZip))
                        {
                            // The root file is held back for the end; its continue also skips the
                            // progress report and the counter below.
                            if (entry.FilenameInZip.Equals(CommonConsts.JSON.LOCAL_LIB_INITIAL + CommonConsts.JSON.ROOT_FILENAME))
                            {
                                continue;
                            }
                            // Subfolders inside the zip are dropped: image entries land in the
                            // images folder by file name alone, and all others in the download
                            // root.
                            if (entry.FilenameInZip.Contains(CommonConsts.JSON.LOCAL_IMAGES_SUBPATH + "/"))
                            {
                                z.ExtractFile(entry, CommonConsts.JSON.LOCAL_LIB_DOWNLOADED + CommonConsts.JSON.LOCAL_IMAGES_SUBPATH + "/" + System.IO.Path.GetFileName(entry.FilenameInZip));
                            }
                            else
                            {
                                z.ExtractFile(entry, CommonConsts.JSON.LOCAL_LIB_DOWNLOADED + System.IO.Path.GetFileName(entry.FilenameInZip));
                            }
                        }
                    }
                    if (ExtractZipProgress != null) {
                        // The counter is read before it grows. With 5 entries, one of them the
                        // root, the reports are 0, then 0, 20, 40 and 60.
                        ExtractZipProgress(null, (int)(100f / entries.Length * i));
                    }
                    i++;
                }

                ZipFileEntry entryRoot = zipFile.GetEntry(CommonConsts.JSON.LOCAL_LIB_INITIAL + CommonConsts.JSON.ROOT_FILENAME);

                using (ZipFile z = new ZipFile(entryRoot.ZipFileName))
                {
                    z.ExtractFile(entryRoot, CommonConsts.JSON.LOCAL_LIB_DOWNLOADED + CommonConsts.JSON.ROOT_FILENAME);
                }

                // Only reached once every extraction succeeded; afterwards the archive file behind
                // the root entry is removed from disk.
                AndroidConsts.Instance.StorageLocation = DuroLibStorageLocation.LOCAL_STORAGE;
                File.Delete(entryRoot.ZipFileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asset mode gives BitmapCache two separately opened streams of the same asset plus the
        /// path; local mode passes only the path. Any exception, such as a missing asset or file,
        /// retries with a drawable resource named after the path, and if that fails too nothing is
        /// loaded and no error surfaces. A location that matches no case does nothing and gets no
        /// fallback.
        /// </summary>
        public static void LoadDuroLibImg(string path, Activity a, ImageView imgView, Point p, bool topCrop = false, bool sharePortLand = true, bool loadPlaceHolder = true)
        {
            try
            {
                switch (AndroidConsts.Instance.StorageLocation)
                {
                    case DuroLibStorageLocation.ASSET:
                        BitmapCache.Instance.LoadBitmap(Application.Context.Assets.Open(path), Application.Context.Assets.Open(path), path, a, imgView, p, topCrop, sharePortLand, loadPlaceHolder);
                    break;
                    case DuroLibStorageLocation.LOCAL_STORAGE:
                        BitmapCache.Instance.LoadBitmap(path, a, imgView, p, topCrop, sharePortLand, loadPlaceHolder);
                    break;
                }
            }
            catch (Exception)
            {
                try
                {
                    BitmapCache.Instance.LoadBitmap(ResourceGen.GetDrawableResourceIdByName(path), a, imgView, p, topCrop, sharePortLand, loadPlaceHolder);
                }
                catch (Exception) {}
            }
        }

        /// <summary>
        /// An asset counts as present when it can be opened. The resource fallback used by the
        /// loaders is not consulted, so this can return false for an image LoadDuroLibImg would
        /// still show.
        /// </summary>
        public static bool DuroLibImageAvailable(string path)
        {
            try
            {
                switch (AndroidConsts.Instance.StorageLocation)
                {
                    case DuroLibStorageLocation.ASSET:
                        {
                            Application.Context.Assets.Open(path).Dispose();
                            return true;
                        }
                    case DuroLibStorageLocation.LOCAL_STORAGE:
                        {
                            return File.Exists(path);
                        }
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Same lookup order as LoadDuroLibImg but returns the bitmap. Because the awaits sit
        /// inside the try, failures of the loading tasks also reach the resource fallback. Null
        /// results when that fallback fails or the location matches no case.
        /// </summary>
        public async static Task<Bitmap> GetDuroLibBmp(string path, Point p, bool topCrop = false)
        {
            try
            {
                switch (AndroidConsts.Instance.StorageLocation)
                {
                    case DuroLibStorageLocation.ASSET:
                    {
                        if (topCrop)
                        {
                            return await BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, Application.Context.Assets.Open(path), Application.Context.Assets.Open(path));
                        }
                        else
                        {
                            return await BitmapLoader.LoadScaledImgAsync(p.X, p.Y, Application.Context.Assets.Open(path), Application.Context.Assets.Open(path));
                        }
                    }
                    case DuroLibStorageLocation.LOCAL_STORAGE:
                    {
                        if (topCrop)
                        {
                            return await BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, path);
                        }
                        else
                        {
                            return await BitmapLoader.LoadScaledImgAsync(p.X, p.Y, path);
                        }
                    }
                }
            }
            catch (Exception)
            {
                try
                {
                    if (topCrop)
                    {
                        return await BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, Application.Context.Resources, ResourceGen.GetDrawableResourceIdByName(path));
                    }
                    else
                    {
                        return await BitmapLoader.LoadScaledImgAsync(p.X, p.Y, Application.Context.Resources, ResourceGen.GetDrawableResourceIdByName(path));
                    }
                }
                catch (Exception) {}
            }

            return null;
        }

        /// <summary>
        /// Warms BitmapCache ahead of use with the same location switch and resource fallback, but
        /// with no view attached; all errors are silent.
        /// </summary>
        public static void PreloadLoadDuroLibImg(string path, Point p, bool topCrop = false)
        {
            try
            {
                switch (AndroidConsts.Instance.StorageLocation)
                {
                    case DuroLibStorageLocation.ASSET:
                    BitmapCache.Instance.PreLoadBitmap(Application.Context.Assets.Open(path), Application.Context.Assets.Open(path), path, p, topCrop);
                    break;
                    case DuroLibStorageLocation.LOCAL_STORAGE:
                    BitmapCache.Instance.PreLoadBitmap(path, p, topCrop);
                    break;
                }
            }
            catch (Exception)
            {
                try
                {
                    BitmapCache.Instance.PreLoadBitmap(Application.Context.Resources, ResourceGen.GetDrawableResourceIdByName(path), p, topCrop);
                }
                catch (Exception) {}
            }
        }

        /// <summary>
        /// Blocks on the async top-crop loader through Result, so exceptions arrive wrapped in
        /// AggregateException and are caught like any other. Every failure, an unknown location
        /// included, yields a blank ARGB_8888 bitmap of size p instead of trying a resource; p
        /// needs positive sides for that bitmap to be created.
        /// </summary>
        public static Bitmap LoadDuroImgNotification(string path, Point p)
        {
            try
            {
                switch (AndroidConsts.Instance.StorageLocation)
                {
                    case DuroLibStorageLocation.ASSET:
                    return BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, Application.Context.Assets.Open(path), Application.Context.Assets.Open(path)).Result;
                    case DuroLibStorageLocation.LOCAL_STORAGE:
                    return BitmapLoader.LoadScaledImgTopCropAsync(p.X, p.Y, path).Result;
                    default:
                    throw new NoDuroLibException();
                }
            }
            catch (Exception)
            {
                return Bitmap.CreateBitmap(p.X, p.Y, Bitmap.Config.Argb8888);
            }
        }
    } // class

    /// <summary>
    /// Built only with the fixed message from ReinstallMessage; there is no other constructor.
    /// </summary>
    public class NoDuroLibException : ApplicationException
    {
        public NoDuroLibException() : base(ReinstallMessage)
        {
        }

        private static string ReinstallMessage
        {
            get
            {
                return "Unerwarteter Fehler, bitte installieren Sie die App neu.";
            }
        }
    }

    /// <summary>
    /// Shows each SettingKind as a row with title, value text and icon; styling and value
    /// formatting depend on the setting's concrete type.
    /// </summary>
    public class CookManualAdapter : ArrayAdapter<SettingKind>
    {
        /// <summary>
        /// The same list object is handed to the base adapter, so positions here match the ones
        /// ArrayAdapter reports.
        /// </summary>
        private readonly List<SettingKind> _values;
        private readonly Activity _context;

        public CookManualAdapter(Activity ctx, List<SettingKind> vals)
            : base(ctx, Resource.Layout.cook_manual_list_item, vals)
        {
            _context = ctx;
            _values = vals;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled rows are reused; a row is inflated only when none is given.
            View view = convertView;
            if (view == null)
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.cook_manual_list_item, parent, false);
            }

            var txtSettingKind = (TextView)view.FindViewById(Resource.Id.solution_menu_item_text);
            var txtSettingValue = (TextView)view.FindViewById(Resource.Id.solution_menu_setting_value_text);
            var resImage = (ImageView)view.FindViewById(Resource.Id.solution_menu_icon);


            txtSettingKind.Text = _values[position].KindTitle;
            txtSettingValue.Text = _values[position].ValueTitle;
            resImage.SetImageDrawable(ResourceGen.GetDrawableByName(_values[position].KindImagePath));

            SettingKind setting = _values[position];
            // Sieve rows take the meal-value style, and a transparent image replaces the icon set
            // just above.
            if (setting is ManualSieveHint || setting is ManualSieve)
            {
                txtSettingKind.SetTextAppearance(_context, Resource.Style.TextApp_D4_Meal_Value);
                resImage.SetImageResource(Android.Resource.Color.Transparent);
            }
            if (setting is ManualFoodKind || setting is ManualSieve)
            {
                var separator = view.FindViewById<View>(Resource.Id.separator_line);
                // Invisible hides the line but keeps its space in the layout.
                separator.Visibility = ViewStates.Invisible;
            }
            // Only the hint row takes its taps itself; any other row leaves them to the list.
            view.Clickable = false;
            // Clickable is reset before this branch so a recycled view that used to be a hint row
            // doesn't stay clickable; on Android, setting a click listener, even a null one, makes
            // the view clickable again.
            if (setting is ManualSieveHint)
            {
                txtSettingKind.SetTextAppearance(_context, Resource.Style.TextApp_Info_Body);
                view.SetOnClickListener(null);
            }
            else if (setting is ManualTemperature)
            {
                // The value is stored as text and parsed here; text that isn't a number throws out
                // of GetView.
                txtSettingValue.TextFormatted = FormattedTextHelper.GetTemperature(_context, float.Parse(setting.Value));
            }
            else if (setting is ManualDuration)
            {
                // Duration text holds whole seconds; for example, "90" becomes a TimeSpan of 1
                // minute 30 seconds.
                txtSettingValue.TextFormatted = FormattedTextHelper.GetDuration(_context, TimeSpan.FromSeconds(int.Parse(setting.Value)));
            }
            return view;
        }
    }

    /// <summary>
    /// Lists the repository's manual cooking settings, reloads when they change, and opens an
    /// editing dialog that matches the type of the tapped setting.
    /// </summary>
    public class CookManualListFragment : Android.Support.V4.App.ListFragment
    {
        private CookManualAdapter _adapter;
        private EventHandler<KeyValuePair<string, string>> _settingChanged;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _adapter = new CookManualAdapter(Activity, TelladexRepository.Instance.StoredCookManualSettings.AllSettings);
            ListAdapter = _adapter;

            // wenn in der DB was ändert, dann wird die Liste neu geladen
            // The handler is kept so OnDestroy can remove it; the repository would otherwise keep
            // every fragment made.
            _settingChanged = delegate
            {
                // Changes that arrive after the fragment has left its activity are ignored; the
                // refresh goes through RunOnUiThread because adapter notifications must run on the
                // UI thread.
                if (Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                        {
                            _adapter.NotifyDataSetChanged();
                        });
                }
            };
            TelladexRepository.Instance.StoredCookManualSettings.SettingChanged += _settingChanged;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Pairs with the subscription made in OnCreate.
            TelladexRepository.Instance.StoredCookManualSettings.SettingChanged -= _settingChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            // Sets a white background on the view the base list fragment creates.
            view.Background = new ColorDrawable(Color.White);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Listenelemente rücken nahtlos aneinander, ohne Trennlinie
            ListView.DividerHeight = 0;
        }

        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            base.OnListItemClick(l, v, position, id);

            // The position indexes the repository list directly, which is the same list the
            // adapter shows.
            SettingKind sk = TelladexRepository.Instance.StoredCookManualSettings.AllSettings[position];

            DebugPrinter.WriteLine("setting: " + sk.KindTitle, new object[0]);

            // check which type of dialog we need to show
            // fragment for dictionary-based settings
            if (sk is SettingKindDict)
            {
                var skd = sk as SettingKindDict;

                // Labels follow the dictionary's enumeration order, and the callback maps the
                // chosen index back through a fresh ToList, so both rely on that order staying the
                // same.
                var items = skd.AvailableSettings.ToList();
                var displayed_strings = new string[items.Count];
                for (int i = 0; i < displayed_strings.Length; i++)
                {
                    displayed_strings[i] = items[i].Value;
                }

                var listFragment = new ListDialogFragment(AlertKind.SETUP,
                    AlertButtonKind.CANCEL,
                    displayed_strings, skd.CurrentSelectedSetting, null, null, null, sk.KindTitle, null, null, null,
                    (index) =>
                    {
                        skd.Value = (skd.AvailableSettings.ToList())[index].Key;

                        // Food kind and sieve are linked: after one changes, both go into a
                        // CookProcessData and the other setting is rewritten from the value that
                        // object then holds.
                        if (sk is ManualSieve)
                        {
                            var d = new DM_Control.CookProcessData();
                            d.Foodkind = (DM_Control.FoodKind)TelladexRepository.Instance.ManualFoodKind;
                            d.UseSieve = (bool)TelladexRepository.Instance.ManualSieve;

                            TelladexRepository.Instance.ManualFoodKind.Value = ((int)d.Foodkind).ToString();
                        }
                        else if (sk is ManualFoodKind)
                        {
                            var d = new DM_Control.CookProcessData();
                            d.UseSieve = (bool)TelladexRepository.Instance.ManualSieve;
                            d.Foodkind = (DM_Control.FoodKind)TelladexRepository.Instance.ManualFoodKind;

                            TelladexRepository.Instance.ManualSieve.Value = (d.UseSieve).ToString();
                        }
                    });

                // Uses the platform FragmentManager; every dialog opened here shares the tag
                // "TAG".
                listFragment.Show(Activity.FragmentManager, "TAG");
            }
            // fragment for temperature
            else if (sk is ManualTemperature)
            {
                var t = (sk as ManualTemperature);

                int val;
                int min, max;
                // Slider limits come from Cook's current range, which is held in Celsius. In
                // Fahrenheit mode the value and both limits are converted and cast to int, which
                // truncates; for example, 212.6 becomes 212.
                if ((TemperatureUnit.Unit)TelladexRepository.Instance.TemperatureType == TemperatureUnit.Unit.CELSIUS)
                {
                    val = (int)t.TemperatureCelsius;
                    min = Cook.Instance.CurrentTempMin;
                    max = Cook.Instance.CurrentTempMax;
                }
                else
                { // fahrenheit
                    val = (int)t.TemperatureFahrenheit;
                    min = (int)TemperatureUnit.CelsiusToFahrenheit(Cook.Instance.CurrentTempMin);
                    max = (int)TemperatureUnit.CelsiusToFahrenheit(Cook.Instance.CurrentTempMax);
                }

                var sliderFragment = new SliderDialogFragment(AlertKind.SETUP, AlertButtonKind.CANCEL_OK, val, TelladexRepository.Instance.TemperatureType.Abbreviation, min, max, null, null, null, sk.KindTitle, null, null, null,
                    (n) =>
                    {
                        // The stored value is Celsius either way, because a Fahrenheit pick is
                        // converted back before it is written.
                        if ((TemperatureUnit.Unit)TelladexRepository.Instance.TemperatureType == TemperatureUnit.Unit.CELSIUS)
                        {
                            t.Value = n.ToString();
                        }
                        else
                        { // fahrenheit
                            t.Value = (TemperatureUnit.FahrenheitToCelsius(n)).ToString();
                        }
                    }, null);
                sliderFragment.Show(Activity.FragmentManager, "TAG");
            }
            // fragment for duration
            else if (sk is ManualDuration)
            {
                // Unlike the other branches, no conversion is needed here: the picker's result is
                // assigned straight to Duration.
                var d = (sk as ManualDuration);
                var timeFragment = new TimePickerDialogFragment(AlertKind.SETUP, AlertButtonKind.CANCEL_OK, d.Duration, null, null, null, sk.KindTitle, null, null, null,
                    (t) =>
                    {
                        d.Duration = t;
                    });
                timeFragment.Show(Activity.FragmentManager, "TAG");
            }
        }
    }
}
