/*
 * Drives the shared phone with text commands, checks the screen text it prints and reads the
 * repository and the presented cook setup directly. Each test gets a new instance, so the
 * constructor and Dispose put every test on the main screen before and after it runs. One test
 * pairs and then deletes a thermometer, another changes a food's cook time and reverts it, and a
 * third rescales a recipe by the number of persons.
 */
using System;
using System.Linq;
using SolbeNor;
using Telladex.DataAccess;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Pairing the thermometer and setting up a cook on the device, as a user taps them. Each test
    /// starts on the main screen and leaves what it changed as it found it, since the phone is shared.
    /// </summary>
    public class CookSetupTests : IDisposable
    {
        /// <summary>
        /// Every test class shares this one phone, so any state a test leaves behind is seen by the
        /// tests that run after it.
        /// </summary>
        readonly Phone _phone = TestPhone.Phone;

        public CookSetupTests()
        {
            TestPhone.MainScreen();
        }

        /// <summary>
        /// Dispose also runs after a failed assertion, so the next test still starts from the main
        /// screen.
        /// </summary>
        public void Dispose()
        {
            TestPhone.MainScreen();
        }

        /// <summary>The screen once it shows the text (the radio hears the thermometer once a second).</summary>
        string WaitFor(string text)
        {
            // Polls at most 20 times, half a second apart (about 10 s in all). It returns the last
            // screen even when the text never appeared, so the caller's assertion shows what was
            // there.
            string screen = _phone.Screen();
            for (int i = 0; i < 20 && !screen.Contains(text); i++)
                screen = _phone.Execute("wait 0.5");
            return screen;
        }

        [Fact]
        public void PairingWithBluetoothOffAsksToTurnItOnThenScansAndStoresTheChosenThermometer()
        {
            _phone.Execute("menu home");
            // The settings entry is taken at the drawer's fixed row 2.
            string settings = _phone.Execute("tap list 2");
            _phone.Execute("tap list " + TestPhone.Row(settings, "list", "Geräte"));
            // With Bluetooth off, the search asks the system to enable the adapter instead of
            // scanning.
            _phone.Execute("bluetooth off");
            Assert.Contains("system: android.bluetooth.adapter.action.REQUEST_ENABLE", _phone.Execute("menu action_search"));

            _phone.Execute("bluetooth on");
            // Once Bluetooth is back on, the scan is expected to find exactly one device, at RSSI
            // −60.
            string found = WaitFor("\"Duro\"");
            Assert.Contains("1: \"Duro\"", found);
            var discovered = TelladexRepository.Instance.DiscoveredDevices.Single();
            Assert.Equal(-60, discovered.RSSI);

            // Choosing the device stores it under a numbered name and marks it checked. Its
            // identifier becomes the stored device value.
            Assert.Contains("1: [check_mark] \"Duro 1\" [settings]", _phone.Execute("tap list 1"));
            Assert.Equal(discovered.PeripheralIdentifier, TelladexRepository.Instance.TelladexDevice.Value);
            Assert.Equal("Duro 1", TelladexRepository.Instance.SelectedBLEDevice.PeripheralCustomName);

            // The settings button followed by the dialog's negative button deletes the device, so
            // no thermometer is selected for the tests that follow.
            _phone.Execute("tap list 1 settingsEntryButton");
            _phone.Execute("dialog negative");
            Assert.Null(TelladexRepository.Instance.SelectedBLEDevice);
        }

        [Fact]
        public void ASingleFoodsCookEstimateFollowsTheChosenTimeAndRevertsToTheLibrarys()
        {
            _phone.Execute("tap sliderButton#2");
            string vegetables = _phone.Execute("tap fragSliderRecyclerView#2 1");
            _phone.Execute("tap fragSliderRecyclerView#2 " + TestPhone.Row(vegetables, "fragSliderRecyclerView#2", "Kartoffeln"));
            // Row 1 is the second variant, "gewürfelt".
            _phone.Execute("tap list 1");
            _phone.Execute("page cookviewPager 1");
            _phone.Execute("tap list 0");
            // The picker is set to 0 and 20, which is confirmed as a 20-minute cook time.
            _phone.Execute("time timePicker 0 20");
            Assert.Contains("\"Garzeit   20 min\"", _phone.Execute("dialog positive"));
            var setup = PresentedCookItem.Instance.Setup;
            Assert.Equal("gewürfelt", setup.Variant.Caption);
            Assert.Equal(TimeSpan.FromMinutes(20), setup.CookTime);
            Assert.Contains("next_phase_time: text \"20:00\"", _phone.Execute("page cookviewPager 2"));

            _phone.Execute("page cookviewPager 1");
            _phone.Execute("tap list 0");
            // The negative button drops the chosen time and restores the library's 5 minutes.
            Assert.Contains("\"Garzeit   5:00 min\"", _phone.Execute("dialog negative"));
            Assert.Equal(TimeSpan.FromMinutes(5), setup.CookTime);
            Assert.Contains("next_phase_time: text \"5:00\"", _phone.Execute("page cookviewPager 2"));
        }

        [Fact]
        public void ARecipesAmountsAndEffortFollowThePersons()
        {
            string recipes = _phone.Execute("tap sliderButton");
            string mainDishes = _phone.Execute("tap fragSliderRecyclerView " + TestPhone.Row(recipes, "fragSliderRecyclerView", "HAUPTGERICHTE"));
            string four = _phone.Execute("tap fragSliderRecyclerView " + TestPhone.Row(mainDishes, "fragSliderRecyclerView", "Pilzrisotto"));
            Assert.Contains("\"4\" (checked)", four);
            Assert.Contains("\"300 g Risottoreis\"", four);

            // Amounts scale by persons: 300 g for the default 4 becomes 150 g for 2 and 450 g for
            // 6 (75 g a person). The effort shown goes from 20 to 30 minutes.
            string two = _phone.Execute("tap list 0 rb2Person");
            Assert.Contains("\"2\" (checked)", two);
            Assert.Contains("\"Aufwand 20 min \"", two);
            Assert.Contains("\"150 g Risottoreis\"", two);
            Assert.Contains("\"1 Zwiebel\"", two);

            string six = _phone.Execute("tap list 0 rb6Person");
            Assert.Contains("\"Aufwand 30 min \"", six);
            Assert.Contains("\"450 g Risottoreis\"", six);
            Assert.Contains("\"2 Zwiebeln\"", six);
            // The person count is stored in the presented setup, not only shown on screen.
            Assert.Equal(6, PresentedCookItem.Instance.Setup.Persons);
            Assert.Contains("\"Zwiebeln hacken.\"", _phone.Execute("page cookviewPager 1"));
        }
    }
}
