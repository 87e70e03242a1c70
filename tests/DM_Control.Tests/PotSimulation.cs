/*
 * Simulates a pot heating on a stove under the controller, in one-second steps. The constructor
 * configures and starts the controller and records every notification it raises into the public
 * lists. Run then advances the pot's temperature and sends the controller a reading every fifth
 * second. While FollowInstructions is set, each ordinary message is acted on as a user would: the
 * stove level or steam rate changes and any message showing a button is confirmed at once. Seconds
 * carries over between calls, so Run can be called again to continue one timeline.
 */
using System;
using System.Collections.Generic;
using DM_Control;

namespace DM_Control.Tests
{
    /// <summary>
    /// A pressure cooker on a stove, driven the way Telladex drives the controller: it feeds a
    /// reading every sample through ControlLoopSupervision and a user who follows each
    /// instruction and confirms it.
    /// </summary>
    public class PotSimulation
    {
        /// <summary>
        /// Scaled by Level/levels in Run, so level 5 of 10 adds 0.1 °C each second.
        /// </summary>
        const double HEAT_FULL = 0.2;       // degC/s at full power
        /// <summary>
        /// Loss grows with the gap to ambient: at 100 °C it is 0.0004 × 80 = 0.032 °C each second.
        /// </summary>
        const double LOSS = 0.0004;         // degC/s per degC above ambient
        const double AMBIENT = 20;

        public readonly DM_Control Controller;
        public readonly List<OrdinaryMessageEventArgs> Commands = new List<OrdinaryMessageEventArgs>();
        public readonly List<OrdinaryMessageEventArgs> Messages = new List<OrdinaryMessageEventArgs>();
        public readonly List<int> CookTimes = new List<int>();
        public readonly List<int> Percents = new List<int>();
        public readonly List<int> Errors = new List<int>();
        public readonly List<GenericMessageEventArgs> ConnectionMessages = new List<GenericMessageEventArgs>();
        public readonly List<DM_State> States = new List<DM_State>();
        public bool Started;
        public bool FollowInstructions = true;
        public double Temperature = AMBIENT;
        public int Level;
        public double SteamRate;
        public double Seconds;
        /// <summary>
        /// Run divides by this count, so it must not be zero.
        /// </summary>
        int levels;

        public PotSimulation(DM_Control controller, StoveKind stove, int levels, float cookMinutes, Cooling cooling, int cookTemp = 116)
        {
            Controller = controller;
            this.levels = levels;
            Controller.HeightAboveSeaLevel_m = 300;
            Controller.MyStoveSettings = new StoveSettings { Stovekind = stove, PowerLevels = levels, HasBoost = false };
            Controller.ProcessData = new CookProcessData
            {
                CookTime_min = cookMinutes,
                CookTemp_C = cookTemp,
                VolumeFactor = 0.5f,
                FoodAmount = PotFilling.filling_05,
                CoolingBehaviour = cooling,
                Foodkind = FoodKind.small_pieces,
                Potsize = PotSize.DM22_6_L,
            };
            Controller.Init();
            // Follow runs inside this handler and may call ButtonPressed, so the controller is
            // called back while it is still raising its own notification.
            Controller.OrdinaryMessageNotification += (s, e) => { Messages.Add(e); if (e.MessageKind == UserMessageKind.Command) Commands.Add(e); if (FollowInstructions) Follow(e); };
            Controller.ErrorMessageNotification += (s, e) => Errors.Add(e.MessageID);
            Controller.ConnectionMessageNotification += (s, e) => ConnectionMessages.Add(e);
            Controller.CookTimeNotification += (s, e) => CookTimes.Add(e.Time_sec);
            Controller.PercentNotification += (s, e) => Percents.Add(e.Percent);
            Controller.ControlStateNotification += (s, e) => States.Add(e.State);
            Controller.ControlStartedNotification += (s, e) => Started = true;
            // The handlers are attached before StartControl, so notifications raised during the
            // start are recorded too.
            Controller.StartControl();
        }

        void Follow(OrdinaryMessageEventArgs e)
        {
            switch ((UserMessages)e.MessageID)
            {
                case UserMessages.TurnOn: case UserMessages.TurnOnBoost: case UserMessages.TurnOnPasty:
                case UserMessages.Reduce: case UserMessages.Increase: case UserMessages.OnAgain:
                    // A missing PowerInfo turns the stove off (level 0). SteamRate is left as it
                    // was, so an earlier venting rate stays in effect.
                    Level = e.PowerInfo ?? 0; break;
                case UserMessages.TurnOff: case UserMessages.OffRemove: case UserMessages.BackOnStove:
                    Level = 0; break;
                case UserMessages.OffFast: case UserMessages.SteamFast:
                    // Venting turns the heat off and sets a fixed loss that Run subtracts only
                    // while the pot is above 100 °C.
                    Level = 0; SteamRate = 0.4; break;
                case UserMessages.OffSlow: case UserMessages.SteamSlow:
                    Level = 0; SteamRate = 0.2; break;
                case UserMessages.OffPassive: case UserMessages.CoolPassive:
                    Level = 0; SteamRate = 0.05; break;
            }
            // The button is confirmed only after Level and SteamRate are updated, so the
            // controller's next reading already reflects the change.
            if (e.ShowButton) Controller.ButtonPressed();
        }

        /// <summary>Runs the pot for the given time, sending a reading every five seconds.</summary>
        public void Run(double seconds, bool connected = true)
        {
            // The end is counted from the current Seconds. A fractional length rounds up: Run(2.5)
            // from 0 runs the steps at 0, 1 and 2.
            for (double end = Seconds + seconds; Seconds < end; Seconds += 1)
            {
                // Readings go out at 0, 5, 10 and so on, each taken before that second's change,
                // so the controller sees the temperature at the start of the step.
                if (Seconds % 5 == 0) Controller.ControlLoopSupervision((float)Temperature, Seconds, connected);
                // Full power at 100 °C gives 0.2 − 0.032 = +0.168 °C per step, and the pot levels
                // off where the heat and the loss are equal.
                Temperature += HEAT_FULL * Level / levels - LOSS * (Temperature - AMBIENT);
                if (Temperature > 100) Temperature -= SteamRate;
            }
        }
    }
}
