using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DM_Control;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.DataAccess;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// A cook on the device: the paired thermometer plays a temperature curve the test writes, the
    /// controller samples it every five seconds of real time, and the user answers on the cook
    /// screen. Each test starts on the main screen and ends its cook.
    /// </summary>
    public class CookProcessTests : IDisposable
    {
        readonly Phone _phone = TestPhone.Phone;
        readonly string _curve = Path.Combine(Path.GetTempPath(), "solbenor-curve-" + Guid.NewGuid().ToString("N") + ".csv");
        /// <summary>Everything the device printed during the test, events (sounds) included.</summary>
        readonly StringBuilder _seen = new StringBuilder();
        /// <summary>True if this test paired the thermometer, which it then deletes again.</summary>
        readonly bool _paired;
        /// <summary>True if the phone had stored a thermometer before (a deleted one is kept by name).</summary>
        readonly bool _wasStored;

        public CookProcessTests()
        {
            TestPhone.MainScreen();
            Do("bluetooth on");
            Do("thermo on");
            Do("thermo rssi -60");
            _paired = TelladexRepository.Instance.SelectedBLEDevice == null;
            _wasStored = TelladexRepository.Instance.StoredDevices.Count > 0;
            if (_paired)
                Pair();
        }

        public void Dispose()
        {
            for (int i = 0; i < 3 && Cook.Instance.CookProcessActive; i++)
            {
                if (_phone.Screen().Contains("-- dialog --"))
                    Do("dialog positive");
                Do("tap fragment_cook_process_abort");
                Do("dialog positive");
            }
            Do("thermo 20");
            File.Delete(_curve);
            TestPhone.MainScreen();
            if (_paired)
                Unpair();
        }

        string Do(string command)
        {
            string screen = _phone.Execute(command);
            _seen.Append(screen);
            return screen;
        }

        /// <summary>The screen once it shows the text, waiting at most the seconds given.</summary>
        string WaitFor(string text, int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            string screen = Do("screen");
            while (!screen.Contains(text) && DateTime.Now < end)
                screen = Do("wait 1");
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>Settings, devices, scan, and the thermometer found is chosen.</summary>
        void Pair()
        {
            string drawer = Do("menu home");
            string settings = Do("tap list " + TestPhone.Row(drawer, "list", "Einstellungen"));
            Do("tap list " + TestPhone.Row(settings, "list", "Geräte"));
            Do("menu action_search");
            string found = WaitFor("\"Duro", 10);
            Do("tap list " + Regex.Match(found, "(\\d+): \"Duro( \\d+)?\"").Groups[1].Value);
            Assert.NotNull(TelladexRepository.Instance.SelectedBLEDevice);
            TestPhone.MainScreen();
        }

        /// <summary>Settings, devices, and the chosen thermometer is deleted.</summary>
        void Unpair()
        {
            string drawer = Do("menu home");
            string settings = Do("tap list " + TestPhone.Row(drawer, "list", "Einstellungen"));
            string devices = Do("tap list " + TestPhone.Row(settings, "list", "Geräte"));
            Do("tap list " + TestPhone.Row(devices, "list", TelladexRepository.Instance.SelectedBLEDevice.PeripheralCustomName) + " settingsEntryButton");
            Do("dialog negative");
            Assert.Null(TelladexRepository.Instance.SelectedBLEDevice);
            // A phone that had never paired forgets the thermometer's name as well, as it found it.
            if (!_wasStored)
                TelladexRepository.Instance.StoredDevices.Clear();
            TestPhone.MainScreen();
        }

        /// <summary>Info, a long press on the version entry (the controller's log on or off), then the entry as it shows.</summary>
        string SwitchLog()
        {
            string drawer = Do("menu home");
            string info = Do("tap list " + TestPhone.Row(drawer, "list", "Info"));
            int version = TestPhone.Row(info, "infoListView", "Über");
            Do("hold infoListView " + version);
            string entry = Do("tap infoListView " + version);
            TestPhone.MainScreen();
            return entry;
        }

        /// <summary>A curve "seconds,temperature": from the start temperature rising evenly to the top, then held; with a bottom, then falling as evenly to it, held as long.</summary>
        void WriteCurve(double start, double perSecond, double top, int holdSeconds, double bottom = 0)
        {
            var lines = new List<string> { "seconds,temperature" };
            int t = 0;
            for (double temperature = start; temperature < top; temperature += perSecond)
                lines.Add(t++ + "," + temperature.ToString("0.00", CultureInfo.InvariantCulture));
            for (int i = 0; i < holdSeconds; i++)
                lines.Add(t++ + "," + top.ToString(CultureInfo.InvariantCulture));
            for (double temperature = top; temperature > bottom && bottom > 0; temperature -= perSecond)
                lines.Add(t++ + "," + temperature.ToString("0.00", CultureInfo.InvariantCulture));
            for (int i = 0; i < holdSeconds && bottom > 0; i++)
                lines.Add(t++ + "," + bottom.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(_curve, lines);
        }

        /// <summary>The potatoes' process page with the pot at the temperature given, after the setup commands given: the cook starts with its first reading.</summary>
        string StartPotatoes(double temperature, params string[] setup)
        {
            Do("thermo " + temperature.ToString(CultureInfo.InvariantCulture));
            Do("tap sliderButton#2");
            string vegetables = Do("tap fragSliderRecyclerView#2 1");
            Do("tap fragSliderRecyclerView#2 " + TestPhone.Row(vegetables, "fragSliderRecyclerView#2", "Kartoffeln"));
            foreach (string command in setup)
                Do(command);
            Do("page cookviewPager 2");
            return WaitFor(Instruction(UserMessages.TurnOn, 10), 10);
        }

        /// <summary>The library's text of a controller message as the screen shows it (the level put in).</summary>
        static string Instruction(UserMessages id, int level = 0)
        {
            string text = DuroLib.Instance.CurrentLanguage.Messages.Single(m => m.ID == (int)id).Text;
            return "fragment_cook_process_general_instruction_text: text \"" + text.Replace("{0}", level.ToString()) + "\"";
        }

        /// <summary>The same as a pattern, whatever the level.</summary>
        static string InstructionPattern(UserMessages id)
        {
            return Regex.Escape(Instruction(id, 99)).Replace("99", "\\d+");
        }

        static CookControllerState State { get { return Cook.Instance.CookSetup.ControllerState; } }

        [Fact]
        public void ACookFollowsTheControllerIntoTheCookPhaseCountsDownOutOfRangeComesBackAndEndsOnAbortWithItsLog()
        {
            Assert.Contains("Cook Controller Logging: ON", SwitchLog());
            string logs = CommonConsts.Misc.ANDROID_PATH_SD_RENDAVIO + "telladex-logs";
            int logsBefore = Directory.Exists(logs) ? Directory.GetFiles(logs).Length : 0;
            // A hot pot: 95 °C rising 0.15 °C/s to the potatoes' 119 °C, then held.
            WriteCurve(95, 0.15, 119, 900);

            string screen = StartPotatoes(95);
            Assert.True(Cook.Instance.CookProcessActive);
            Assert.Contains("fragment_cook_process_general_instruction_view_top_img: image level_tall", screen);
            Assert.Contains("notification: \"Kartoffeln\" \"Schalten Sie den Herd auf Stufe 10 ein.\" actions: \"OK\"", screen);
            Assert.Contains("current_phase: text \"Aufheizen\"", screen);
            Assert.Contains("fragment_cook_process_abort: imagebutton", screen);

            // The notification's OK confirms the stove is on; the pot heats up.
            screen = Do("notification OK");
            Assert.DoesNotContain("fragment_cook_process_instruction_layout_btn", screen);
            Assert.Matches("notification: \"Kartoffeln\" \"Aufheizen(, \\d+:\\d\\d)?\"", screen);
            Do("thermo file " + _curve);

            // Near the cook temperature the controller asks to turn the stove down: the cook phase.
            screen = WaitFor("current_phase: text \"Garen\"", 300);
            screen = WaitFor("fragment_cook_process_instruction_layout_btn: button \"OK\"", 30);
            Assert.Matches(InstructionPattern(UserMessages.Reduce) + "|" + InstructionPattern(UserMessages.TurnOff), screen);
            Assert.Contains("next_phase_text: text \"(Abkühlen)\"", screen);
            Assert.True(State.CurrentTemperature > 110, "gauge at " + State.CurrentTemperature);
            Assert.Equal(119f, Cook.Instance.CookSetup.TargetTemperature);
            Assert.True(State.CurrentCookTime > TimeSpan.Zero);
            Assert.True(State.ProgressActive > 0, "progress " + State.ProgressActive);
            Assert.Matches("\\(CookThermometerView\\) drawn .* \"\\d+\" \":\" \"\\d\\d\" image ble_wifi_good_ico", screen);
            Assert.Contains("sound: alert", _seen.ToString());
            screen = Do("tap fragment_cook_process_instruction_layout_btn");
            Assert.Matches("notification: \"Kartoffeln\" \"Garen(, \\d+:\\d\\d)?\"", screen);

            // Out of range the gauge and a popup count down until the pot is back.
            Do("thermo off");
            screen = WaitFor("Verbindung unterbrochen. Bringen Sie Ihr Handy innert", 30);
            var countdown = Regex.Match(screen, "innert (\\d+) s zurück");
            Assert.True(countdown.Success, screen);
            Assert.True(State.BLECountDownVisibility);
            Assert.Contains("sound: disconnected", _seen.ToString());
            screen = WaitFor("\"s\" image ble_wifi_none", 10);
            Do("thermo on");
            for (int i = 0; i < 30 && State.BLECountDownVisibility; i++)
                screen = Do("wait 1");
            Assert.False(State.BLECountDownVisibility);
            Assert.DoesNotContain("\"s\" image", screen);
            Assert.Contains("sound: connected", _seen.ToString());
            Assert.True(Cook.Instance.CookProcessActive);

            // Aborting asks first, then ends the cook and its notification.
            if (screen.Contains("-- dialog --"))
                Do("dialog positive");
            screen = Do("tap fragment_cook_process_abort");
            Assert.Contains("popup_text: text \"Möchten Sie den Kochvorgang wirklich abbrechen?\"", screen);
            screen = Do("dialog positive");
            Assert.False(Cook.Instance.CookProcessActive);
            Assert.DoesNotContain("notification:", screen);
            Assert.StartsWith("== MainActivity ==", screen);

            // The controller's log: the setup, then a row a sample; the readings apart.
            var files = Directory.GetFiles(logs).OrderBy(f => f).ToList();
            Assert.Equal(logsBefore + 2, files.Count);
            string cookLog = File.ReadAllText(files.Last(f => f.EndsWith("_cooklog.csv")));
            Assert.StartsWith("Version;", cookLog);
            Assert.Contains("Target_Temp;119", cookLog);
            Assert.Contains(LogData.HEADER, cookLog);
            Assert.Contains(";Heating;", cookLog);
            Assert.Contains(";LowPowerEnterFromHeating;", cookLog);
            Assert.NotEmpty(File.ReadAllLines(files.Last(f => f.EndsWith("_tempLog.csv"))));

            // A second long press switches the log off again.
            Assert.DoesNotContain("Cook Controller Logging: ON", SwitchLog());
            Assert.Equal(bool.FalseString, (string)TelladexRepository.Instance.ControllerLoggingEnabled);
        }

        [Fact]
        public void ACookOpenedAgainFromItsNotificationOrAnotherFoodKeepsItsVariantAndAsksBeforeAnAbort()
        {
            string screen = StartPotatoes(25, "tap list 1");
            for (int i = 0; i < 10 && screen.Contains("-- dialog --"); i++)
                screen = Do("wait 1");

            // Back on the main screen the cook goes on; its notification opens a new cook screen on it.
            Assert.StartsWith("== MainActivity ==", Do("back"));
            screen = Do("notification open");
            Assert.Contains("next_phase_time: text \"5:00\"", screen);
            Assert.Equal("gewürfelt", Cook.Instance.CookSetup.Variant.Caption);
            Assert.Equal(TimeSpan.FromMinutes(5), Cook.Instance.CookSetup.CookTime);
            Assert.Contains("popup_text: text \"Möchten Sie den Kochvorgang wirklich abbrechen?\"", Do("tap fragment_cook_process_abort"));

            // Another food's cook page offers the running cook, which it then shows as it runs.
            Do("dialog negative");
            Do("back");
            Do("tap sliderButton#2");
            string vegetables = Do("tap fragSliderRecyclerView#2 1");
            Do("tap fragSliderRecyclerView#2 " + TestPhone.Row(vegetables, "fragSliderRecyclerView#2", "Karotten"));
            Assert.Contains("fragment_cook_process_ongoing_btn: button", Do("page cookviewPager 2"));
            screen = Do("tap fragment_cook_process_ongoing_btn");
            Assert.Contains("next_phase_time: text \"5:00\"", screen);
            Assert.Equal("gewürfelt", Cook.Instance.CookSetup.Variant.Caption);
        }

        [Fact]
        public void TheConnectionLostPopupReplacesAnOpenAbortQuestionWithItsOwnButton()
        {
            string screen = StartPotatoes(95);
            for (int i = 0; i < 10 && screen.Contains("-- dialog --"); i++)
                screen = Do("wait 1");
            Assert.Contains("buttons: negative \"Nein\", positive \"Ja\"", Do("tap fragment_cook_process_abort"));

            Do("thermo off");
            string lost = DuroLib.Instance.CurrentLanguage.Messages.Single(m => m.ID == 100203).Text;
            screen = WaitFor("popup_text: text \"" + lost + "\"", 30);
            Assert.Contains("buttons: positive \"OK\"", screen);
            Do("thermo on");
        }

        [Fact]
        public void AFinishedCookStaysFinishedWhenItsScreenComesBack()
        {
            // A hot pot for a one-minute cook, held, then the steam let off.
            WriteCurve(95, 0.3, 119, 60, 90);
            StartPotatoes(95, "page cookviewPager 1", "tap list 0", "time timePicker 0 1", "dialog positive");
            Do("notification OK");
            Do("thermo file " + _curve);

            // The user follows each instruction until the cook ends.
            var end = DateTime.Now.AddSeconds(420);
            string screen = Do("screen");
            while (Cook.Instance.CookProcessActive && DateTime.Now < end)
                screen = Do(screen.Contains("fragment_cook_process_instruction_layout_btn: button") && !screen.Contains("-- dialog --")
                    ? "tap fragment_cook_process_instruction_layout_btn" : "wait 1");
            Assert.False(Cook.Instance.CookProcessActive);

            // Away and back to the finished cook's screen: no new cook starts.
            Do("home");
            Assert.StartsWith("== CookActivity ==", Do("launch"));
            screen = Do("wait 3");
            Assert.False(Cook.Instance.CookProcessActive);
            Assert.DoesNotContain(Instruction(UserMessages.TurnOn, 10), screen);
        }

        [Fact]
        public void AMisfunctionShowsItsErrorPopupAndTheInstructionsPauseTheControllerWhileFixedGoesOn()
        {
            // A cold pot heating fast and evenly: the controller suspects a dry start.
            WriteCurve(25, 0.2, 119, 900);
            StartPotatoes(25);
            var controller = Cook.Instance.CookSetup.Controller;
            var states = new List<DM_State>();
            var errors = new List<int>();
            controller.ControlStateNotification += (s, e) => { lock (states) states.Add(e.State); };
            controller.ErrorMessageNotification += (s, e) => { lock (errors) errors.Add(e.MessageID); };
            Do("tap fragment_cook_process_instruction_layout_btn");
            Do("thermo file " + _curve);

            var dry = DuroLib.Instance.CurrentLanguage.ErrorMessage.Single(m => m.ID == (int)Errorcodes.DRY_START);
            string screen = WaitFor("popup_text: text \"" + dry.Title + "\\n\\n" + dry.Body + "\"", 300);
            Assert.Contains("buttons: negative \"Anleitung\", positive \"Behoben\"", screen);
            Assert.Contains("sound: error", _seen.ToString());

            // The instructions, then OK: the controller pauses until the button.
            screen = Do("dialog negative");
            Assert.Contains("popup_text: text \"" + dry.InstructionBody + "\"", screen);
            Do("dialog positive");
            screen = WaitFor(Instruction(UserMessages.LidOpen), 10);
            Assert.Equal(DM_State.Pause, states.Last());
            Assert.Contains("fragment_cook_process_instruction_layout_btn: button \"OK\"", screen);

            // The stove stays off; the button resumes: turn on again, confirmed, but the pot does not heat.
            Do("thermo " + Math.Round(State.CurrentTemperature, 1).ToString(CultureInfo.InvariantCulture));
            Do("tap fragment_cook_process_instruction_layout_btn");
            WaitFor(Instruction(UserMessages.TurnOn, 10), 10);
            Do("tap fragment_cook_process_instruction_layout_btn");
            var notOn = DuroLib.Instance.CurrentLanguage.ErrorMessage.Single(m => m.ID == (int)Errorcodes.HEATING_NOT_ON);
            screen = WaitFor("popup_text: text \"" + notOn.Title + "\\n\\n" + notOn.Body + "\"", 360);

            // Fixed: the controller takes the error as handled and goes on heating, reporting no error again.
            lock (errors) errors.Clear();
            screen = Do("dialog positive");
            Assert.DoesNotContain("-- dialog --", screen);
            Do("wait 6");
            lock (errors) Assert.Contains(0, errors);
            Assert.Equal(DM_State.Heating, states.Last());
            Assert.True(Cook.Instance.CookProcessActive);
        }
    }
}
