/*
 * Drives the app on the shared phone through text commands (menu, tap, dialog, type, wait, rotate,
 * location), each of which returns a dump of the resulting screen that the tests search. The
 * stored settings are then read back through a repository built anew on the same database. The
 * constructor goes to the main screen and records nine settings, and Dispose writes back only the
 * ones that differ before returning to the main screen. This way each test starts from the state
 * the previous one began with.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DM_Control;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.Core.Settings;
using Telladex.DataAccess;
using Telladex.Models;
using Xunit;

// One phone serves every test of this process: its screens are used one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Device.Tests
{
    /// <summary>
    /// First-run setup, settings, info and search on the device, as a user taps them. Each test
    /// puts the settings back as it found them, since the phone is shared.
    /// </summary>
    public class SetupAndSettingsTests : IDisposable
    {
        readonly Phone _phone = TestPhone.Phone;
        /// <summary>
        /// Values of Settings() in the same order, recorded before the test runs. Dispose pairs
        /// them by index, so the order in Settings() must stay the same for both calls.
        /// </summary>
        readonly string[] _saved;

        public SetupAndSettingsTests()
        {
            TestPhone.MainScreen();
            _saved = Settings().Select(s => s.Value).ToArray();
        }

        /// <summary>
        /// Only these nine settings are restored. Any other value a test writes, such as
        /// IntroShown, stays as the test leaves it.
        /// </summary>
        static StorableKeyValue[] Settings()
        {
            var r = TelladexRepository.Instance;
            return new StorableKeyValue[] { r.Language, r.Altitude, r.TemperatureType, r.StoveType, r.StoveLevels, r.StoveBoost, r.Potsize, r.Sound, r.AllowUsageStatistics };
        }

        public void Dispose()
        {
            var settings = Settings();
            for (int i = 0; i < settings.Length; i++)
                if (settings[i].Value != _saved[i])
                    settings[i].Value = _saved[i];
            TestPhone.MainScreen();
        }

        /// <summary>The app started anew on the same data: a repository that reads the database again.</summary>
        static TelladexRepository Restarted()
        {
            // The non-public constructor gives a second repository beside Instance. FirstInit then
            // SecondInit make it load what is stored, as an app start would.
            var repository = (TelladexRepository)Activator.CreateInstance(typeof(TelladexRepository), nonPublic: true);
            repository.FirstInit();
            repository.SecondInit();
            return repository;
        }

        /// <summary>An entry of the main screen's drawer menu (the drawer stays open on coming back).</summary>
        string Menu(int row)
        {
            // The drawer is opened only when the dump shows it closed, since it may still be open
            // from an earlier call.
            if (!_phone.Screen().Contains("drawer_layout: drawer open"))
                _phone.Execute("menu home");
            // As the tests use them, row 0 opens search, 1 info, 2 settings, and 3 a screen
            // showing the manual temperature.
            return _phone.Execute("tap list " + row);
        }

        [Fact]
        public void FinishingTheIntroStoresItsChoicesAndIntroShown()
        {
            // Cleared first, so the later read-back proves that finishing the intro stores true.
            TelladexRepository.Instance.IntroShown.Value = false.ToString();
            Menu(1);
            Assert.StartsWith("== IntroActivity ==", _phone.Execute("tap infoListView 3"));
            // Each right tap moves one page on; the dumps after the first two taps are kept to
            // compare their dots.
            string language = _phone.Execute("tap introBtnRight");
            string stove = _phone.Execute("tap introBtnRight");
            Assert.Contains("\"Herdart\" \"Glaskeramik\"", stove);
            // One dot for each of the five setup pages, the current one in its own colour.
            var dots = new[] { language, stove }.Select(screen => Regex.Matches(screen, "dot (#[0-9a-f]{8})").Select(m => m.Groups[1].Value).ToArray()).ToArray();
            Assert.Equal(5, dots[0].Length);
            // The highlight moves by one dot: if the first dump shows A,B for dots 0 and 1, the
            // second shows B,A.
            Assert.NotEqual(dots[0][0], dots[0][1]);
            Assert.Equal(dots[0][1], dots[1][0]);
            Assert.Equal(dots[0][0], dots[1][1]);
            // The number after 'dialog' picks an entry of the open dialog by index; here entry 3
            // is Induktion.
            _phone.Execute("tap introLangLv 0");
            Assert.Contains("\"Herdart\" \"Induktion\"", _phone.Execute("dialog 3"));
            _phone.Execute("tap introLangLv 1");
            Assert.Contains("\"Herdstufen\" \"12\"", _phone.Execute("dialog 5"));
            _phone.Execute("tap introBtnRight");
            _phone.Execute("tap IntroTextPageListView 0");
            Assert.Contains("\"Meereshöhe\" \"1500 m ü. M.\"", _phone.Execute("dialog 4"));
            _phone.Execute("tap introBtnRight");
            _phone.Execute("tap introBtnRight");
            // Row 1, "Nein", becomes checked, which the restarted repository reads back as
            // AllowUsageStatistics false.
            Assert.Contains("1: \"Nein\" [check_mark]", _phone.Execute("tap IntroTextPageListView 1"));
            // The last page's right button reads FERTIG, and one more tap ends the intro at
            // MainActivity.
            Assert.Contains("introBtnRight: button \"FERTIG\"", _phone.Execute("tap introBtnRight"));
            Assert.StartsWith("== MainActivity ==", _phone.Execute("tap introBtnRight"));

            var restarted = Restarted();
            Assert.Equal(true.ToString(), restarted.IntroShown.Value);
            Assert.Equal(StoveKind.Induction, (StoveKind)restarted.StoveType);
            Assert.Equal("12", restarted.StoveLevels.Value);
            Assert.Equal(1500, (int)restarted.Altitude);
            Assert.False((bool)restarted.AllowUsageStatistics);
        }

        [Fact]
        public void ASettingChangedInSettingsIsReadBackAfterARestartOfTheRepository()
        {
            // Row 7 is the pot size and row 8 the sound; entry 0 of each dialog is 4 l and no
            // sound.
            Menu(2);
            _phone.Execute("tap list 7");
            Assert.Contains("\"Topfgrösse\" \"4 l\"", _phone.Execute("dialog 0"));
            _phone.Execute("tap list 8");
            Assert.Contains("\"Töne\" \"Keine\"", _phone.Execute("dialog 0"));

            var restarted = Restarted();
            Assert.Equal(PotSize.DM22_4_L, (PotSize)restarted.Potsize);
            Assert.Equal(NotifySoundKind.NO_SOUND, (NotifySoundKind)restarted.Sound);
            // A 4 l pot serves two: the recipe offers two persons first.
            _phone.Execute("back");
            Menu(0);
            _phone.Execute("type etSearch risotto");
            Assert.Contains("\"Personen\" \"2\" (checked)", _phone.Execute("tap searchListView 0"));
        }

        [Fact]
        public void TheStoveLevelsThatAGasStoveDisablesCanBeChosenAgainOnceTheStoveIsChanged()
        {
            // Row 3 is the stove type and row 4 the stove levels. With Gas chosen, row 4 opens no
            // dialog; after choosing entry 3 it opens the levels dialog again.
            Menu(2);
            _phone.Execute("tap list 3");
            Assert.Contains("\"Herdart\" \"Gas\"", _phone.Execute("dialog 2"));
            Assert.DoesNotContain("-- dialog --", _phone.Execute("tap list 4"));
            _phone.Execute("tap list 3");
            _phone.Execute("dialog 3");
            Assert.Contains("tvTitle: text \"Herdstufen\"", _phone.Execute("tap list 4"));
        }

        [Fact]
        public void TheTemperatureUnitChangesTheShownValues()
        {
            Menu(2);
            // Row 2 is the temperature unit; entry 1 is °F.
            _phone.Execute("tap list 2");
            Assert.Contains("\"Temperatur-Einheit\" \"°F\"", _phone.Execute("dialog 1"));
            _phone.Execute("back");
            string manual = Menu(3);
            float celsius = TelladexRepository.Instance.ManualTemperature.TemperatureCelsius;
            // The stored Celsius value is converted and rounded with Math.Round, which rounds
            // halves to even, so 212.5 would be expected as 212.
            Assert.Contains("\"Temperatur\" \"" + Math.Round(TemperatureUnit.CelsiusToFahrenheit(celsius)) + " °F\"", manual);
            // Page 1 of the cook pager draws the thermometer, whose scale ends are the Fahrenheit
            // constants.
            string gauge = _phone.Execute("tap cookviewPager 1");
            Assert.Contains("(CookThermometerView) drawn \"" + CommonConsts.Thermometer.START_FAHRENHEIT + "°\"", gauge);
            Assert.Contains("\"" + CommonConsts.Thermometer.END_FAHRENHEIT + "°\"", gauge);
        }

        [Fact]
        public void SearchFindsAnItemByPartOfItsCaption()
        {
            Menu(0);
            // Both TOFF here and toff below find Kartoffeln, so the match ignores case.
            Assert.Contains("0: \"Kartoffeln\"", _phone.Execute("type etSearch TOFF"));
            // An empty query leaves no row 0 in the list.
            Assert.DoesNotContain("0: ", _phone.Execute("type etSearch "));
            // The two dumps are joined so the checks below hold whichever screen shows them.
            string cook = _phone.Execute("type etSearch toff") + _phone.Execute("tap searchListView 0");
            Assert.Contains("== CookActivity ==", cook);
            Assert.Contains("tvToolbarTitle: text \"Kartoffeln\"", cook);
        }

        [Fact]
        public void AnInfoEntryShowsItsContent()
        {
            Assert.Contains("0: \"So kochen Sie\"", Menu(1));
            string entry = _phone.Execute("tap infoListView 0");
            Assert.Contains("tvToolbarTitle: text \"So kochen Sie\"", entry);
            // The web view's text begins with the title, followed by the entry's body.
            Assert.Contains("infoWebView: web \"So kochen Sie Wählen Sie ein Gargut", entry);
        }

        [Fact]
        public void AnUpdateThatFailsAfterARotationAsksToTryAgainOnTheRotatedScreen()
        {
            // The start's update check is let end first: five seconds after the start it is
            // aborted, and any download then running with it.
            _phone.Execute("wait 8");
            Menu(1);
            // Row 2 of the info list starts an update at once.
            Assert.Contains("statusText: text \"Update läuft...\"", _phone.Execute("tap infoListView 2"));
            _phone.Execute("rotate");
            // Offline, the download fails once its retries are spent.
            string screen = "";
            // Polls once a second for up to 90 seconds until a dialog shows, keeping the last dump
            // for the checks.
            for (int waited = 0; waited < 90 && !screen.Contains("-- dialog --"); waited++)
                screen = _phone.Execute("wait 1");
            // The checks use the dump taken on the rotated screen; rotating back restores the
            // start orientation for later tests.
            _phone.Execute("rotate");
            // The expected text comes from Texts, so the check follows the current language.
            Assert.Contains("popup_text: text \"" + Texts.General.Messages.UpdateErrorRetry() + "\"", screen);
            Assert.Contains("buttons: negative \"Nein\", positive \"Ja\"", screen);
            // Refusing the retry closes the dialog, and back then returns to the info screen.
            _phone.Execute("dialog negative");
            Assert.StartsWith("== InfoActivity ==", _phone.Execute("back"));
        }

        [Fact]
        public void TheAltitudeIsTheChosenOneOrInAutomaticTheLocations()
        {
            Menu(2);
            // Row 1 is the altitude; entry 4 is 1500 m and entry 0 is automatic.
            _phone.Execute("tap list 1");
            Assert.Contains("\"Meereshöhe\" \"1500 m ü. M.\"", _phone.Execute("dialog 4"));
            Assert.Equal(1500, (int)TelladexRepository.Instance.Altitude);

            _phone.Execute("tap list 1");
            _phone.Execute("dialog 0");
            // In automatic mode a fix at 1234 m is shown as 1230 m, to the ten.
            Assert.Contains("\"Meereshöhe\" \"1230 m ü. M.\"", _phone.Execute("location 46.95 7.45 1234"));
            Assert.Equal(1230, (int)TelladexRepository.Instance.Altitude);
            // The stored value is -1 while Instance reports 1230, so the altitude taken from the
            // fix is not written to storage.
            Assert.Equal("-1", Restarted().Altitude.KeyValue.Value);
        }
    }
}
