/*
 * Keeps a singleton that writes two semicolon-separated CSV files for a cooking run: a cook log
 * and a temperature log. The cook log starts with a block of setup key;value lines and a header,
 * then holds one row per trigger temperature reading. The temperature log gets one line for every
 * buffer reading. Controller events only overwrite fields of one shared LogData, and each row
 * snapshots whatever those fields hold at that moment. StartNew must run before any reading is
 * logged, because it sets the file paths and enables the handlers. SetController must run before
 * the first row, because the setup block reads from the controller.
 */
using System;
using System.Linq;
using System.IO;

namespace DM_Control
{
    public class LogData
    {
        /// <summary>
        /// Column order here matches the order of the values in ToString, 15 columns in all, so
        /// header and rows line up.
        /// </summary>
        public static readonly string HEADER = "Time;Temp_real;Temp_contr;Grad;State;TotTime;HeatTime;CookTime;SteamTime;InteractionTime;Percent;RSSI;Ordinary_msg;" +
            "Error_msg;Connection_msg";

        public int Time = 0;
        public float Temp = 0;
        public float TempController = 0;
        public double Gradient = 0;
        public DM_State State = DM_State.Undefined;
        public int TotTime = 0;
        public int HeatTime = 0;
        public int CookTime = 0;
        public int SteamTime = 0;
        public int InteractionTime = 0;
        public int Percent = 0;
        public int Rssi = 0;
        public string Message = "";
        public string Error = "";
        public string Connection = "";

        public LogData() { }

        public override string ToString()
        {
            // Replace turns decimal commas from culture-dependent number formatting into dots. It
            // also turns any comma inside the message, error or connection text into a dot.
            return ("" + Time + ";" + Temp + ";" + TempController + ";" + Gradient + ";" + State + ";" + TotTime + ";" + HeatTime + ";"
                        + CookTime + ";" + SteamTime + ";" + InteractionTime + ";" + Percent + ";" + Rssi + ";" + Message + ";" + Error
                        + ";" + Connection).Replace(',', '.');
        }
    }

    public sealed class CookLogger
    {
        /// <summary>
        /// Runs while the static _instance is initialised, so the buffer events are hooked up
        /// before anyone can call Instance.
        /// </summary>
        private CookLogger() => SetTriggerSource(TempDataBuffer.Instance);

        private static CookLogger _instance = new CookLogger();

        /// <summary>
        /// Both paths stay null until a StartNew overload builds them, and every file write opens
        /// them directly.
        /// </summary>
        private string _cookLog = null;
        private string _tempLog = null;
        StreamWriter cookStream;
        StreamWriter tempStream;

        private DM_Control _controller;
        /// <summary>
        /// Kept for the whole run. Event handlers overwrite single fields, and each field keeps its
        /// last value across rows until another event replaces it, so a message repeats on every
        /// row after it arrives.
        /// </summary>
        private LogData _logData = new LogData();

        /// <summary>
        /// _startTime is set when the first cook-log row is written. While _logStarted is false,
        /// the setup block is still pending and temperature-log lines carry -1 as their time.
        /// </summary>
        private DateTime _startTime;
        private bool _logStarted = false;
        private bool _appIsForeground = true;

        /// <summary>
        /// Separate locks let the two files be written at the same time, while writes to the same
        /// file are serialised.
        /// </summary>
        private object lockCook = new object();
        private object lockTemp = new object();

        /// <summary>
        /// Passed as the isTriggerValue flag of WriteLine2TempLog: false puts a BLE reading in
        /// the third column, true puts a trigger reading in the second.
        /// </summary>
        private readonly bool IS_BLE_VALUE = false;
        private readonly bool IS_TRIGGER_VALUE = true;

        /// <summary>
        /// Set only by StartNew. Until then the buffer handlers and the public WriteControllerData
        /// return without writing, so no write is attempted with a null path.
        /// </summary>
        private bool isInitialised = false;

#region public functions
        public static CookLogger Instance { get { return _instance; } }

        private void SetTriggerSource(TempDataBuffer buffer)
        {
            buffer.TemperatureNotification += buffer_TemperatureNotification;
            buffer.BLE_Notification += buffer_BLE_Notification;
        }

        /// <summary>
        /// Each call adds another set of handlers to the given controller; nothing is unsubscribed
        /// from an earlier one. The handlers only store values, and rows are produced by the
        /// buffer's trigger event.
        /// </summary>
        public void SetController(DM_Control controller)
        {
            _controller = controller;

            _controller.OrdinaryMessageNotification += _controller_OrdinaryMessageNotification;
            _controller.ConnectionMessageNotification += _controller_ConnectionMessageNotification;
            _controller.ErrorMessageNotification += _controller_ErrorMessageNotification;
            _controller.CookTimeNotification += _controller_CookTimeNotification;
            _controller.TotalTimeNotification += _controller_TotalTimeNotification;
            _controller.HeatUpTimeNotification += _controller_HeatUpTimeNotification;
            _controller.SteamTimeNotification += _controller_SteamTimeNotification;
            _controller.NextInteractionTimeNotification += _controller_NextInteractionTimeNotification;
            _controller.TemperatureNotification += _controller_TemperatureNotification;
            _controller.PercentNotification += _controller_PercentNotification;
            _controller.ControlStateNotification += _controller_ControlStateNotification;
        }

        /// <summary>
        /// When fullName is true, the argument is a complete path prefix, giving
        /// "&lt;prefix&gt;_yyyy-MM-ddTHH_mm_ss_cooklog.csv". The "s" sortable format has its colons
        /// replaced with underscores so the timestamp can be used in a file name.
        /// </summary>
        public void StartNew(string nameWithoutExtension, bool fullName)
        {
            if (fullName)
            {
                _cookLog = nameWithoutExtension + "_" + DateTime.Now.ToString("s").Replace(":", "_") + "_cooklog.csv";
                _tempLog = nameWithoutExtension + "_" + DateTime.Now.ToString("s").Replace(":", "_") + "_tempLog.csv";
            } else
            {
                // With fullName false, the argument is treated as a directory by the other
                // overload, which also sets the flags itself.
                StartNew(nameWithoutExtension);
            }

            // Resetting this makes the next reading write the setup block and header into the new
            // file and restart the elapsed-time clock.
            _logStarted = false;

            isInitialised = true;
        }

        public void StartNew(string basePath)
        {
            // Builds "<basePath><separator><timestamp>_cooklog.csv", using the platform's
            // directory separator.
            _cookLog = basePath + Path.DirectorySeparatorChar + DateTime.Now.ToString("s").Replace(":", "_") + "_cooklog.csv";
            _tempLog = basePath + Path.DirectorySeparatorChar + DateTime.Now.ToString("s").Replace(":", "_") + "_tempLog.csv";

            _logStarted = false;

            isInitialised = true;
        }

        /// <summary>
        /// Writes one "Key;value" line per setting, read from the controller and its ProcessData at
        /// the moment the first row is written, not when StartNew is called.
        /// </summary>
        private void WriteSetup()
        {
            WriteCookLog("Version;" + _controller.Version);
            WriteCookLog("Stove_Kind;" + _controller.MY_STOVE_KIND);
            WriteCookLog("Power_Levels;" + _controller.PowerLevels);
            WriteCookLog("Boost;" + _controller.MyStoveSettings.HasBoost);
            WriteCookLog("HeatPercent;" + _controller.ProcessData.HeatPower_percent);
            WriteCookLog("Height_Above_Sea;" + _controller.HeightAboveSeaLevel_m);
            WriteCookLog("Cooling;" + _controller.ProcessData.CoolingBehaviour);
            WriteCookLog("Food_Kind;" + _controller.ProcessData.Foodkind);
            WriteCookLog("Filling;" + _controller.ProcessData.FoodAmount);
            // Only this float value gets the comma-to-dot replacement among the setup lines.
            WriteCookLog(("Volume_Factor;" + _controller.ProcessData.VolumeFactor).Replace(',', '.'));
            WriteCookLog("Pot_Size;" + _controller.ProcessData.Potsize);
            WriteCookLog("Cook_Time;" + _controller.ProcessData.CookTime_min);
            WriteCookLog("Target_Temp;" + _controller.ProcessData.CookTemp_C);
            WriteCookLog("Sieve;" + _controller.ProcessData.UseSieve);
        }

        /// <summary>
        /// Used for each trigger reading from the buffer. On the first call of a run it writes the
        /// setup block and header and starts the clock. Time is the whole seconds since then,
        /// truncated by the int cast, so 12.9 s is logged as 12. Gradient and RSSI are pulled from
        /// the controller at write time instead of arriving by event.
        /// </summary>
        private void WriteControllerData()
        {
            if (!_logStarted)
            {
                WriteSetup();
                WriteCookLog(LogData.HEADER);

                _startTime = DateTime.Now;
                _logStarted = true;
            }

            _logData.Time = (int)(DateTime.Now.Subtract(_startTime).TotalSeconds);
            _logData.Gradient = _controller.CurrentGradient;
            _logData.Rssi = _controller.RSSI_Value;

            WriteCookLog(_logData.ToString());
        }

        public void SetAppStatus(bool foreground)
        {
            _appIsForeground = foreground;
        }

        /// <summary>
        /// Opens the file in append mode for each line and disposes the writer straight away. The
        /// file is created if absent, and is not held open between rows.
        /// </summary>
        private void WriteCookLog(string s)
        {
            lock (lockCook)
                using (StreamWriter sr = new StreamWriter(_cookLog, true)) sr.WriteLine(s);
        }

        /// <summary>
        /// Variant for callers that supply their own time and temperature. Time is taken as given
        /// and is not recomputed from _startTime, although the first call still writes the setup
        /// block and starts the clock that the temperature log uses.
        /// </summary>
        public void WriteControllerData(int time, float temp)
        {
            if(!isInitialised) return;
            _logData.Temp = temp;
            _logData.Time = time;

            if (!_logStarted)
            {
                WriteSetup();
                WriteCookLog(LogData.HEADER);

                _startTime = DateTime.Now;
                _logStarted = true;
            }

            _logData.Gradient = _controller.CurrentGradient;
            _logData.Rssi = _controller.RSSI_Value;

            WriteCookLog(_logData.ToString());            
        }

        /// <summary>
        /// Appends the text as a raw line with no isInitialised check, so it needs a StartNew call
        /// first to have a path.
        /// </summary>
        public void WriteStringToLogFile(string text)
        {
            WriteCookLog(text);
        }
#endregion

        /// <summary>
        /// BLE readings go only to the temperature log and never produce a cook-log row.
        /// </summary>
        private void buffer_BLE_Notification(object sender, TemperatureNotificationEventArgs e)
        {
            if(!isInitialised) return;
            WriteLine2TempLog(e.Temperature, IS_BLE_VALUE);            
        }

        /// <summary>
        /// Each line has four columns: seconds since the cook log started, trigger temperature, BLE
        /// temperature and the foreground flag. The unused temperature column is left empty. For
        /// example, a trigger reading of 95.5 at 10.25 s gives "10.25;95.5;;True". No comma
        /// replacement is applied here, so the numbers follow the current culture's format.
        /// </summary>
        private void WriteLine2TempLog(float temp, bool isTriggerValue)
        {
            float seconds = _logStarted ? (float)(DateTime.Now.Subtract(_startTime).TotalSeconds) : -1f;

            string s = "" + seconds;

            if (isTriggerValue) s += ";" + temp + ";;" + _appIsForeground;
            else s += ";;" + temp + ";" + _appIsForeground;

            lock (lockTemp)
                using (StreamWriter sr = new StreamWriter(_tempLog, true))
                {
                    sr.WriteLine(s);
                    sr.Flush();
                }    
        }

        /// <summary>
        /// The temperature-log line is written before WriteControllerData sets _logStarted, so in
        /// each run the first trigger line carries -1 as its time.
        /// </summary>
        private void buffer_TemperatureNotification(object sender, TemperatureNotificationEventArgs e)
        {
            if(!isInitialised) return;
            WriteLine2TempLog(e.Temperature, IS_TRIGGER_VALUE);
            _logData.Temp = e.Temperature;
            System.Threading.Thread.Sleep(5);

            WriteControllerData();            
        }  

        /// <summary>
        /// This and the handlers below only copy the event value into _logData. The value appears
        /// in the cook log with the next trigger row, not when the event fires.
        /// </summary>
        private void _controller_OrdinaryMessageNotification(object sender, OrdinaryMessageEventArgs e)
        {
            _logData.Message = GenerateOrdinaryMessage(e.MessageID, e.TimeInfo, e.PowerInfo);
        }

        private void _controller_ConnectionMessageNotification(object sender, GenericMessageEventArgs e)
        {
            _logData.Connection = GenerateConnectionMessage(e.MessageID, e.TimeInfo);
        }

        private void _controller_ErrorMessageNotification(object sender, GenericMessageEventArgs e)
        {
            _logData.Error = LookupErrors(e.MessageID);
        }

        private void _controller_CookTimeNotification(object sender, TimeNotificationEventArgs e)
        {
            _logData.CookTime = e.Time_sec;
        }

        private void _controller_TotalTimeNotification(object sender, TimeNotificationEventArgs e)
        {
            _logData.TotTime = e.Time_sec;
        }

        private void _controller_HeatUpTimeNotification(object sender, TimeNotificationEventArgs e)
        {
            _logData.HeatTime = e.Time_sec;
        }

        private void _controller_SteamTimeNotification(object sender, TimeNotificationEventArgs e)
        {
            _logData.SteamTime = e.Time_sec;
        }

        private void _controller_NextInteractionTimeNotification(object sender, TimeNotificationEventArgs e)
        {
            _logData.InteractionTime = e.Time_sec;
        }

        private void _controller_TemperatureNotification(object sender, TemperatureNotificationEventArgs e)
        {
            _logData.TempController = e.Temperature;
        }

        private void _controller_PercentNotification(object sender, PercentNotificationEventArgs e)
        {
            _logData.Percent = e.Percent;
        }

        private void _controller_ControlStateNotification(object sender, ControlStateNotificationEventArgs e)
        {
            _logData.State = e.State;
        }

        /// <summary>
        /// Level is appended before time, and each part only when it is non-null and above 0. For
        /// example, ID 1041 with level 3 and time 20 gives "1041: Reduce to level 3 within 20 s".
        /// </summary>
        public static string GenerateOrdinaryMessage(int messID, int? time, int? level)
        {
            string res = LookupMessages(messID);

            if (level != null && level > 0) res += " to level " + level;
            if (time != null && time > 0) res += " within " + time + " s";

            return res;
        }

        /// <summary>
        /// Same pattern as GenerateOrdinaryMessage but without a level. A null or non-positive time
        /// leaves only the looked-up text.
        /// </summary>
        public static string GenerateConnectionMessage(int messID, int? time)
        {
            string res = LookupConnectionMessages(messID);

            if (time != null && time > 0) res += " within " + time + " s";

            return res;
        }

        /// <summary>
        /// Always returns "&lt;id&gt;: &lt;text&gt;". An unlisted ID such as 9999 yields "9999: Not
        /// valid Message ID".
        /// </summary>
        public static string LookupMessages(int messageID)
        {
            string s = "";

            switch (messageID)
            {
                case 0: s = "..."; break;
                case 30: s = "Heating up"; break;
                case 40: s = "Simmering"; break;
                case 50: s = "Passive cooking"; break;
                case 60: s = "Overtemperature, let cool"; break;
                case 71: s = "Steaming fast"; break;
                case 72: s = "Steaming slow"; break;
                case 73: s = "Passive cooling"; break;
                case 81: s = "Passive cooking until end of cooking time is reached"; break;
                case 82: s = "Open the pot when pressureless"; break;
                case 91: s = "Cooking time is over, enjoy!"; break;
                case 92: s = "Enjoy!"; break;
                case 93: s = "Cooking process ended too early, food might be 'al Dente'"; break;
                case 100: s = "Cooking process is paused, press OK to continue"; break;
                case 110: s = "Lid is open or being opened. Program is paused "; break;
                case 120: s = "Valve has closed early, steam might be released"; break;
                case 200: s = "Connection is lost and controller is in offline mode"; break;
                case 201: s = "Connection is lost and controller is in offline mode. Press the Bluetooth-Button"; break;
                case 1055: s = "Cooking terminated"; break;
                case 1030: s = "Turn on"; break;
                case 1043: s = "Turn off"; break;
                case 1041: s = "Reduce"; break;
                case 1042: s = "Increase"; break;
                case 1051: s = "Turn on again"; break;
                case 1052: s = "Steam fast"; break;
                case 1053: s = "Steam slowly"; break;
                case 1054: s = "Remove from stove and let cool"; break;
                case 1044: s = "Turn off and steam fast"; break;
                case 1045: s = "Turn off and steam slow"; break;
                case 1046: s = "Turn off and remove from stove"; break;
                case 1047: s = "Overheating, turn off and remove pot from stove"; break;
                case 1061: s = "Put the pot back on the stove"; break;
                case 10030: s = "Turn on"; break;
                case 10031: s = "Stir well and close lid when boiling, turn stove "; break;
                case 10032: s = "Turn on with boost"; break;
                case 10041: s = "Reduce"; break;
                case 10043: s = "Turn off"; break;
                case 10042: s = "Turn up"; break;
                case 10051: s = "Turn on again"; break;
                case 10053: s = "Steam slowly"; break;
                case 10052: s = "Steam quickly"; break;
                case 10044: s = "Turn off and steam quickly"; break;
                case 10056: s = "Overheating, remove pot from the stove!"; break;
                case 10061: s = "Put the pot back on the turned-off stove"; break;
                case 10054: s = "Remove from the stove and let cool"; break;
                case 10046: s = "Turn off, remove from the stove and let cool"; break;
                case 10047: s = "Overheating, turn off and remove pot from stove"; break;
                case 10045: s = "Turn off, remove from the stove and steam slowly"; break;

                default: s = "Not valid Message ID"; break;
            }

            return ("" + messageID + ": " + s);            
        }

        /// <summary>
        /// The switch matches the whole value, so any code not listed exactly falls to "Invalid
        /// errorcode", even if it is built from listed ones.
        /// </summary>
        public static string LookupErrors(int messageID)
        {
            string s;

            switch (messageID)
            {
                case 0:
                    s = "No errors";
                    break;
                case 1:
                    s = "Go to Pause, allow the pause button in the error handler";
                    break;
                case 2:
                    s = "Allow to display some instructions (and the button to get them)";
                    break;
                case 4:
                    s = "Generic bitmask for temperature stagnation";
                    break;
                case 13:
                    s = "Heating not turned on (stagnation), allow Pause, no instructions";
                    break;
                case 18:
                    s = "Dry start detected, allow no pause but instructions";
                    break;
                case 39:
                    s = "Temperature stagnation below valve closure, possible dry run, allow Pause & instructions";
                    break;
                case 71:
                    s = "Temperature stagnation below valve closure, possible burn/stitch, allow Pause & instructions";
                    break;
                case 135:
                    s = "Temperature stagnation in valve closure range, possible dry run, allow Pause & instructions";
                    break;
                case 263:
                    s = "Temperature stagnation in valve closure range, possible burn/stitch, allow Pause & instructions";
                    break;
                case 519:
                    s = "Temperature stagnation above valve closure range, possible dry run, allow Pause & instructions";
                    break;
                case 1031:
                    s = "Temperature stagnation above valve closure range, possible burn/stitch, allow Pause & instructions";
                    break;
                case 2048:
                    s = "Valve closed too early, give a message";
                    break;
                case 4096:
                    s = "Lid is open";
                    break;
                case (1 << 16) - 4:     // 65532
                    s = "All bits on 1 except GO_TO_PAUSE and ALLOW_INSTRUCTIONS";
                    break;
                default:
                    s = "Invalid errorcode";
                    break;
            }

            return ("" + messageID + ": " + s);
        }

        /// <summary>
        /// With no default case, an unlisted ID returns the number followed by ": " and empty text.
        /// </summary>
        public static string LookupConnectionMessages(int messageID)
        {
            string s = "";

            switch (messageID)
            {
                case 100202: s = "Connected"; break;
                case 100200: s = "Disconnected, return in closeness of kitchen"; break;
                case 100201: s = "Connection lost, press the button on the pot"; break;
                case 100203: s = "Disconnected, return in closeness of the kitchen now"; break;
            }

            return ("" + messageID + ": " + s);
        }

    }
}
