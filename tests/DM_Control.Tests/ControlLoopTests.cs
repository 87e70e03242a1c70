/*
 * xUnit tests that drive a DM_Control_Induction through PotSimulation and check what it records:
 * commands, messages, states, cook times, percents, connection messages and errors. Most tests
 * build a fresh simulation, call Run with a step count (optionally with connected: false) and
 * assert on those lists. Some tests also use the shared singletons TempDataBuffer.Instance and
 * CookLogger.Instance, starting them on the simulation's controller and stopping them again in the
 * same test.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DM_Control.Tests
{
    public class ControlLoopTests
    {
        /// <summary>
        /// Default simulation: induction stove and slow cooling; the 9 passed here is the PowerInfo
        /// that the first TurnOn command is expected to carry.
        /// </summary>
        static PotSimulation Induction(float minutes = 10, Cooling cooling = Cooling.slow) =>
            new PotSimulation(new DM_Control_Induction(), StoveKind.Induction, 9, minutes, cooling);

        /// <summary>
        /// Turns raw MessageID values into UserMessages so that assertions compare enum values.
        /// </summary>
        static UserMessages[] Ids(System.Collections.Generic.IEnumerable<OrdinaryMessageEventArgs> messages) =>
            messages.Select(m => (UserMessages)m.MessageID).ToArray();

        [Fact]
        public void AWholeCookHeatsHoldsCoolsAndEnds()
        {
            var sim = Induction();
            // Steps of 5 until Terminate is recorded, capped at 600 steps so that a loop that
            // never ends fails the test instead of hanging it.
            for (int i = 0; i < 600 && !sim.States.Contains(DM_State.Terminate); i++) sim.Run(5);

            Assert.True(sim.Started);
            var commands = Ids(sim.Commands);
            Assert.Equal(UserMessages.TurnOn, commands.First());
            Assert.Equal(9, sim.Commands.First().PowerInfo);
            // IndexOf returns -1 for a missing command, so the ordering check below also fails
            // when any of the three is absent; reduce must be above 0, so it is never the first
            // command.
            int reduce = Array.IndexOf(commands, UserMessages.Reduce), off = Array.IndexOf(commands, UserMessages.TurnOff),
                steam = Array.IndexOf(commands, UserMessages.SteamSlow);
            Assert.True(0 < reduce && reduce < off && off < steam, string.Join(" ", commands));
            Assert.Equal(UserMessages.CookingEnd, Ids(sim.Messages).Last(m => m != UserMessages.NoMessage));

            var phases = new[] { DM_State.Heating, DM_State.LowPowerControl, DM_State.PowerOffControl, DM_State.SteamingControl,
                                 DM_State.WaitForPressureless, DM_State.CookingEnd, DM_State.Terminate };
            // Only the listed phases are kept and Distinct keeps first occurrences, so this
            // asserts the order in which each phase first appears.
            Assert.Equal(phases, sim.States.Where(phases.Contains).Distinct());

            // The cook time stays put while heating and counts down to zero once the pot is hot.
            Assert.Equal(600, sim.CookTimes.First());
            // Drops the leading values above 500 (the 600 held while heating) and keeps the
            // countdown that follows.
            var afterHeating = sim.CookTimes.SkipWhile(t => t > 500).ToList();
            Assert.True(afterHeating.Count > 20);
            // Zip with Skip(1) pairs each value with the next, so every step must stay the same or
            // go down.
            Assert.All(afterHeating.Zip(afterHeating.Skip(1)), p => Assert.True(p.Second <= p.First));
            Assert.Equal(0, sim.CookTimes.Last());
            Assert.Equal(0, sim.Percents.First());
            Assert.Equal(100, sim.Percents.Last());
        }

        [Fact]
        public void TheBufferPassesTheFirstReadingOnOnce()
        {
            var sim = Induction();
            int pushed = 0;
            TemperatureNotificationEventHandler count = (s, e) => pushed++;
            TempDataBuffer.Instance.TemperatureNotification += count;
            // Subscribing before Start counts every reading the buffer passes on, including the
            // first.
            TempDataBuffer.Instance.Start(sim.Controller);
            // The thermometer's first reading comes more than a sample period after the start.
            System.Threading.Thread.Sleep(6000);
            TempDataBuffer.Instance.StoreNewTemperature(20);
            TempDataBuffer.Instance.Stop();
            // The buffer is a singleton that outlives this test, so the handler is removed to keep
            // later tests from incrementing this counter.
            TempDataBuffer.Instance.TemperatureNotification -= count;

            Assert.True(sim.Started);
            // Exactly one notification: the single stored reading is passed on once, and
            // sim.Started shows that it reached the controller.
            Assert.Equal(1, pushed);
        }

        [Fact]
        public void TheTemperatureLogKeepsTriggerAndBLEReadingsInTheirColumns()
        {
            var sim = Induction();
            // A new temporary folder per run, so Single finds only the log written here.
            string logs = Directory.CreateTempSubdirectory().FullName;
            CookLogger.Instance.StartNew(logs);
            CookLogger.Instance.SetController(sim.Controller);
            TempDataBuffer.Instance.Start(sim.Controller);
            TempDataBuffer.Instance.StoreNewTemperature(20);
            TempDataBuffer.Instance.Stop();

            // time;trigger;BLE;foreground: the BLE reading comes first, then the one passed on.
            Assert.Equal(new[] { "-1;;20;True", "-1;20;;True" },
                File.ReadAllLines(Directory.GetFiles(logs, "*_tempLog.csv").Single()));
        }

        [Fact]
        public void EstimatesBeforeCookingFollowTheProcessData()
        {
            // Every setting except cooling is fixed, so the cooling comparisons below differ only
            // in CoolingBehaviour.
            DM_Control Controller(Cooling cooling)
            {
                var c = new DM_Control_Induction();
                c.HeightAboveSeaLevel_m = 300;
                c.MyStoveSettings = new StoveSettings { Stovekind = StoveKind.Induction, PowerLevels = 9 };
                c.ProcessData = new CookProcessData { CookTime_min = 10, CookTemp_C = 116, VolumeFactor = 0.5f, FoodAmount = PotFilling.filling_05,
                                                      CoolingBehaviour = cooling, Foodkind = FoodKind.small_pieces, Potsize = PotSize.DM22_6_L };
                return c;
            }
            var slow = Controller(Cooling.slow);
            // 1.6 l of food heats with the medium gradient, known only once the pot size is set.
            Assert.Equal(TimeSpan.FromMinutes(10), slow.EstimateHeatingTime());
            Assert.Equal(TimeSpan.FromMinutes(10), slow.EstimateCookTime());
            Assert.True(Controller(Cooling.fast).EstimateCoolTime() < slow.EstimateCoolTime());
            Assert.True(slow.EstimateCoolTime() < Controller(Cooling.passive).EstimateCoolTime());
            Assert.Equal(21, slow.EstimateTotalCookTime_min());
            // Assert.Throws matches the exact type, so the setter must throw a plain Exception,
            // not a subclass, when handed gas settings.
            Assert.Throws<Exception>(() => slow.MyStoveSettings = new StoveSettings { Stovekind = StoveKind.Gas, PowerLevels = 3 });
        }

        [Fact]
        public void GoingOutOfRangeCountsDownGoesOfflineAndComesBack()
        {
            var sim = Induction();
            sim.Run(200);
            // 200 steps in range, then 300 out of range; the offline messages and state are
            // checked on this run.
            sim.Run(300, connected: false);
            // Skips the Connected messages sent while in range, so the first element is the first
            // message after the connection is lost.
            var lost = sim.ConnectionMessages.SkipWhile(m => m.MessageID == (int)ConnectionMessages.Connected).ToList();
            // The first loss must be a Disconnected message carrying a positive TimeInfo, the
            // countdown before going offline.
            Assert.True(lost.First().MessageID == (int)ConnectionMessages.Disconnected && lost.First().TimeInfo > 0);
            Assert.Contains(lost, m => m.MessageID == (int)ConnectionMessages.SoonOffline);
            Assert.Contains(lost, m => m.MessageID == (int)ConnectionMessages.Reconnect);
            Assert.Equal(DM_State.Offline, sim.States.Last());
            Assert.Contains(UserMessages.Offline, Ids(sim.Messages));
            Assert.Contains(UserMessages.OfflineButton, Ids(sim.Messages));

            sim.Run(30);
            Assert.Equal((int)ConnectionMessages.Connected, sim.ConnectionMessages.Last().MessageID);
            // ElementAt(1) is the state recorded right after the first Offline, which must be
            // Heating once the connection is back.
            Assert.Equal(DM_State.Heating, sim.States.SkipWhile(s => s != DM_State.Offline).ElementAt(1));
        }

        [Fact]
        public void LosingTheConnectionRightAfterComingBackCountsDownAgain()
        {
            var sim = Induction();
            sim.Run(200);
            sim.Run(300, connected: false);
            // Back for one reading near the cook temperature, then out of range again.
            sim.Run(5);
            sim.Run(10, connected: false);
            var lost = sim.ConnectionMessages.Last();
            // The new loss again starts with Disconnected and a positive countdown, and the state
            // is still Heating rather than Offline.
            Assert.True(lost.MessageID == (int)ConnectionMessages.Disconnected && lost.TimeInfo > 0);
            Assert.Equal(DM_State.Heating, sim.States.Last());
        }

        [Fact]
        public void HeatingNotOnIsReportedAndTheUsersAnswerIsTakenIn()
        {
            var sim = Induction();
            // With instructions not followed the simulation ignores the controller's commands, so
            // the test confirms steps itself with ButtonPressed.
            sim.FollowInstructions = false;
            sim.Run(5);
            sim.Controller.ButtonPressed();   // confirms the TurnOn but never turns the stove on
            sim.Run(400);
            Assert.Equal((int)Errorcodes.HEATING_NOT_ON, sim.Errors.Last());

            // SOLVED clears the error (last error becomes 0) and keeps Heating; the same error
            // returns after 400 more steps.
            sim.Controller.ErrorFeedback(sim.Errors.Last(), ErrorHandling.SOLVED);
            Assert.Equal(0, sim.Errors.Last());
            Assert.Equal(DM_State.Heating, sim.States.Last());

            sim.Run(400);
            Assert.Equal((int)Errorcodes.HEATING_NOT_ON, sim.Errors.Last());
            // PAUSED moves to Pause and asks for the LidOpen action.
            sim.Controller.ErrorFeedback(sim.Errors.Last(), ErrorHandling.PAUSED);
            sim.Run(5);
            Assert.Equal(DM_State.Pause, sim.States.Last());
            Assert.Equal(UserMessages.LidOpen, Ids(sim.Messages).Last());
        }

        [Fact]
        public void ButtonPressedConfirmsTheInstructionOfTheState()
        {
            var sim = Induction();
            sim.FollowInstructions = false;
            sim.Run(5);
            Assert.Equal(UserMessages.TurnOn, Ids(sim.Messages).Last());
            Assert.DoesNotContain(DM_State.Heating, sim.States);

            sim.Controller.ButtonPressed();
            sim.Run(5);
            Assert.Equal(DM_State.Heating, sim.States.Last());
            Assert.Equal(UserMessages.HeatUp, Ids(sim.Messages).Last());

            // Error code 0 with PAUSED is used here as a plain pause request while heating.
            sim.Controller.ErrorFeedback(0, ErrorHandling.PAUSED);
            sim.Run(5);
            Assert.Equal(DM_State.Pause, sim.States.Last());
            sim.Controller.ButtonPressed();
            sim.Run(5);
            // Leaving the pause asks to heat again from the pot's temperature.
            Assert.Equal(UserMessages.TurnOn, Ids(sim.Messages).Last());
        }

        /// <summary>
        /// Subclass that reaches GetPowerLevelStep and userActionIndex from the test.
        /// </summary>
        class Recorder : DM_Control_Induction
        {
            public int Record(int times)
            {
                for (int i = 0; i < times; i++) GetPowerLevelStep(ACTION_USER_OFF, true);
                return userActionIndex;
            }
        }

        [Fact]
        public void TheUserActionMemoryKeepsTheLatestActions()
        {
            var recorder = new Recorder();
            // The simulation is built only for what it sets up on the recorder; the instance
            // itself is discarded.
            new PotSimulation(recorder, StoveKind.Induction, 9, 10, Cooling.slow);
            // After 40 recorded user-off actions the index is 32, not 40.
            Assert.Equal(32, recorder.Record(40));
        }
    }
}
