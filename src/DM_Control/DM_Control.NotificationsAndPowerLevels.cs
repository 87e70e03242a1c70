using System;
using Newtonsoft.Json;


namespace DM_Control
{
    public partial class DM_Control
    {
        #region public Events 

        /// <summary>
        /// Delegate for a notification of an ordinary user message.
        /// </summary>
        public event OrdinaryMessageEventHandler OrdinaryMessageNotification;

        /// <summary>
        /// Delegate for a notification of an error that occurred in the last Step-calls.
        /// </summary>
        public event GenericMessageEventHandler ErrorMessageNotification;

        /// <summary>
        /// Notification of a connection status change or a bluetooth connect message.
        /// </summary>
        public event ConnectionMessageEventHandler ConnectionMessageNotification;

        /// <summary>
        /// Delegate of Time left for cooking process
        /// </summary>
        public event TimeNotificationEventHandler CookTimeNotification;

        /// <summary>
        /// Delegate of full time left for cooking process
        /// </summary>
        public event TimeNotificationEventHandler TotalTimeNotification;

        /// <summary>
        /// Delegate of time left for heat up
        /// </summary>
        public event TimeNotificationEventHandler HeatUpTimeNotification;

        /// <summary>
        /// Delegate of time left for steam up time
        /// </summary>
        public event TimeNotificationEventHandler SteamTimeNotification;

        /// <summary>
        /// Delegate of time left for next interaction of the cook process
        /// </summary>
        public event TimeNotificationEventHandler NextInteractionTimeNotification;

        /// <summary>
        /// Delegate of percent done 
        /// </summary>
        public event PercentNotificationEventHandler PercentNotification;

        /// <summary>
        /// Notification delegate for current temperature 
        /// </summary>
        public event TemperatureNotificationEventHandler TemperatureNotification;

        /// <summary>
        /// Delegate of control state
        /// </summary>
        public event ControlStateNotificationEventHandler ControlStateNotification;

        /// <summary>
        /// Delegate of control started informs when the cook process has been started
        /// </summary>
        public event ControlStartedEventHandler ControlStartedNotification;

        #endregion


        /// <summary>
        /// Events equal to the last one sent are dropped. The last message is stored before the
        /// handler check, so after a throw the same message would be dropped the next time.
        /// </summary>
        protected virtual void NotifyOrdinaryMessage(OrdinaryMessageEventArgs ea)
        {
            // Don't notify unchanged messages
            if (ea.Equals(ordinaryMessageNotified))
            {
                return;
            }
            ordinaryMessageNotified = ea;

            // A missing subscriber is treated as an error and throws, unlike the time, percent and
            // state notifiers.
            if (OrdinaryMessageNotification != null)
            {
                OrdinaryMessageNotification(this, ea);
            }
            else
            {
                throw new Exception("Info Message Event is not handled by anyone but must be");
            }
        }

        protected virtual void NotifyErrorMessage(int errorID)
        {
            // Don't notify unchanged messages
            if (errorID == errorNotified)
            {
                return;
            }

            if (ErrorMessageNotification != null)
            {
                var ea = new GenericMessageEventArgs();
                ea.MessageID = errorID;
                ErrorMessageNotification(this, ea);
                // Unlike the other notifiers, the error ID is remembered only after it has been
                // delivered.
                errorNotified = errorID;
            }
            else
            {
                throw new Exception("Error Message Event is not handled by anyone but must be");
            }

        }

        protected virtual void NotifyConnectionMessage(GenericMessageEventArgs ea)
        {
            // Don't notify unchanged messages
            if (ea.Equals(connectionMessageNotified))
            {
                return;
            }
            connectionMessageNotified = ea;

            if (ConnectionMessageNotification != null)
            {
                ConnectionMessageNotification(this, ea);
            }
            else
            {
                throw new Exception("Connection Message Event is not handled by anyone but must be");
            }
        }

        protected virtual void NotifyCookTime(int time_sec)
        {
            // The value is clamped before the comparison, so it is compared as it is sent. For
            // example, in a state at or before cook_completed, raw values of 10 s and 20 s are
            // both sent as 30 s, once.
            if (state<= DM_State.cook_completed)
            {
                time_sec = Math.Max(30, time_sec);
            }
            if ((CookTimeNotification != null) && (time_sec != cookTimeNotified))
            {
                var ea = new TimeNotificationEventArgs();
                ea.Time_sec = time_sec;
                CookTimeNotification(this, ea);

            }
            // The value is stored even without a subscriber, so a handler added later will not
            // receive the unchanged value.
            cookTimeNotified = time_sec;
        }

        protected virtual void NotifyTotalTime(int time_sec)
        {
            if ((TotalTimeNotification != null) && (time_sec != totTimeNotified))
            {
                var ea = new TimeNotificationEventArgs();
                ea.Time_sec = time_sec;
                TotalTimeNotification(this, ea);

            }
            totTimeNotified = time_sec;
        }

        protected virtual void NotifyHeatUpTime(int time_sec)
        {
            if (state<= DM_State.steam_up)
            {
                time_sec = Math.Max(30, time_sec);
            }
            if ((HeatUpTimeNotification != null) && (time_sec != heatTimeNotified))
            {
                var ea = new TimeNotificationEventArgs();
                ea.Time_sec = time_sec;
                HeatUpTimeNotification(this, ea);

            }
            heatTimeNotified = time_sec;
        }

        protected virtual void NotifySteamTime(int time_sec)
        {
            if ((SteamTimeNotification != null) && (time_sec != steamTimeNotified))
            {
                var ea = new TimeNotificationEventArgs();
                ea.Time_sec = time_sec;
                SteamTimeNotification(this, ea);

            }
            steamTimeNotified = time_sec;
        }

        protected virtual void NotifyNextInteractionTime(int time_sec)
        {
            if ((NextInteractionTimeNotification != null) && (time_sec != interactionTimeNotified))
            {
                var ea = new TimeNotificationEventArgs();
                ea.Time_sec = time_sec;
                NextInteractionTimeNotification(this, ea);
            }
            interactionTimeNotified = time_sec;
        }

        protected virtual void NotifyPercent(int percent)
        {
            if ((PercentNotification != null) && (percent != percentNotified))
            {
                var ea = new PercentNotificationEventArgs();
                ea.Percent = percent;
                PercentNotification(this, ea);
            }
            percentNotified = percent;
        }

        protected virtual void NotifyState(DM_State state)
        {
            if ((ControlStateNotification != null) && (state != stateNotified))
            {
                var ea = new ControlStateNotificationEventArgs();
                ea.State = state;
                ControlStateNotification(this, ea);
            }
            stateNotified = state;
        }

        protected virtual void NotifyTemperature(double temperature)
        {
            // Rounding to 0.1 degrees keeps small changes from firing the event. For example,
            // 98.04 and 98.01 are both 98.0.
            var temperatureFloat = (float)Math.Round(temperature, 1);
            if ((TemperatureNotification != null) && (temperatureFloat != tempNotified))
            {
                var ea = new TemperatureNotificationEventArgs();
                ea.Temperature = temperatureFloat;
                TemperatureNotification(this, ea);
            }
            tempNotified = temperatureFloat;
        }

        protected virtual void NotifyStart()
        {
            if (ControlStartedNotification != null)
            {
                EventArgs ea = new EventArgs();
                ControlStartedNotification(this, ea);
            }
        }

        // Helpers

        protected OrdinaryMessageEventArgs CreateOrdinaryMessageEventArgs(UserMessages messageID, bool playSound, bool showButton, int powerInfo, int timeInfo)
        {
            var ea = new OrdinaryMessageEventArgs();
            // Alert messages always use NO_SOUND, whatever playSound says.
            if (GetMessageKind(messageID) == UserMessageKind.Alert)
            {
                // for Old model there should be no sounds
                ea.PlaySound = NO_SOUND;
            }
            else
            {
                ea.PlaySound = playSound;
            }

            ea.MessageID = (int)messageID;
            ea.ShowButton = showButton;
            ea.PowerInfo = powerInfo; // if powerInfo is used time should be zero
            ea.TimeInfo = timeInfo; // if timeInfo is used powerinfo should be zero
            ea.MessageKind = GetMessageKind(messageID);
            return ea;
        }
        protected OrdinaryMessageEventArgs CreateOrdinaryMessageEventArgs(UserMessages messageID, bool playSound, bool showButton, int powerInfo)
        {
            return CreateOrdinaryMessageEventArgs(messageID, playSound, showButton, powerInfo, 0);
        }
        protected OrdinaryMessageEventArgs CreateOrdinaryMessageEventArgs(UserMessages messageID, bool playSound, bool showButton)
        {
            return CreateOrdinaryMessageEventArgs(messageID, playSound, showButton, 0);
        }
        protected OrdinaryMessageEventArgs CreateOrdinaryMessageEventArgs(UserMessages messageID, bool playSound)
        {
            return CreateOrdinaryMessageEventArgs(messageID, playSound, false);
        }
        protected OrdinaryMessageEventArgs CreateOrdinaryMessageEventArgs(UserMessages messageID)
        {
            return CreateOrdinaryMessageEventArgs(messageID, false);
        }
        protected OrdinaryMessageEventArgs CreateOrdinaryMessageEventArgs(UserMessages messageID, int timeInfo)
        {
            return CreateOrdinaryMessageEventArgs(messageID, false, false, 0, timeInfo);
        }
        protected GenericMessageEventArgs CreateConnectionMessageEventArgs(int messageID, int timeInfo)
        {
            var ea = new GenericMessageEventArgs();
            ea.MessageID = messageID;
            ea.TimeInfo = timeInfo;
            return ea;
        }
        protected GenericMessageEventArgs CreateConnectionMessageEventArgs(bool connected)
        {
            if (connected)
            {
                return CreateConnectionMessageEventArgs((int)ConnectionMessages.Connected, 0);
            }
            else
            {
                return CreateConnectionMessageEventArgs((int)ConnectionMessages.SoonOffline, 0);
            }
        }
        protected GenericMessageEventArgs CreateConnectionMessageEventArgs(bool connected, int timeBeforeOffline)
        {
            // timeBeforeOffline only used for pid controller
            // time before offline is set by the app controller
            if (connected)
            {
                return CreateConnectionMessageEventArgs((int)ConnectionMessages.Connected, 0);
            }
            else
            {
                // Once more than (TIME_BLE_ADVERTISING - TIME_RECONNECT) / SAMPLE_TIME offline
                // samples have been counted, Reconnect is reported no matter what timeBeforeOffline
                // says.
                if (countOfflineSamples > ((TIME_BLE_ADVERTISING - TIME_RECONNECT) / SAMPLE_TIME))
                {
                    // after BLE_ADVERTISING time reconnection is not possible
                    return CreateConnectionMessageEventArgs((int)ConnectionMessages.Reconnect, 0);
                }
                else
                {
                    // Below TIME_RECONNECT the app only sees SoonOffline. From TIME_RECONNECT on it
                    // gets Disconnected and is told how long until offline.
                    if (timeBeforeOffline < TIME_RECONNECT)
                    {
                        // before RECONNECT time advertising (Searching for the Bluetooth-Device) is prefered answer 
                        return CreateConnectionMessageEventArgs((int)ConnectionMessages.SoonOffline, 0);
                    }
                    else
                    {
                        return CreateConnectionMessageEventArgs((int)ConnectionMessages.Disconnected, timeBeforeOffline);
                    }
                }
            }
        }

        /// <summary>
        /// increases the power level if possible
        /// </summary>
        /// <returns>power level which is allowed</returns>
        protected int GetIncreaseLevel()
        {
            int level;
            // Tries levels upward from the current one. A level whose check throws
            // ArgumentException (no gradient known) is skipped. Result 1 goes on to the next
            // level, 0 accepts the level, and -1 falls back to the level below, but never below 1.
            for (level = currentPowerLevel; level <= powerLevels; level++)
            {
                int setting;
                try
                {
                    setting = CheckIncreaseLevel(level);
                    if (setting == 0)
                    {
                        return level; // setting is ok!
                    }
                    else if (setting < 0)
                    {
                        if (level == 1) return 1; else return (level - 1);
                    }
                    // else take next level>currentLevel
                }
                catch (ArgumentException)
                {
                }
            }
            // there is no setting :-(
            return GetReduceLevel(); // as fallback
        }

        /// <summary>
        /// Returns 0 when the level fits, 1 when a higher level is needed, and -1 when the level
        /// would overshoot. It throws ArgumentException when the level has no measured gradient and
        /// none can be interpolated.
        /// </summary>
        protected int CheckIncreaseLevel(int level)
        {
            // mean heating gradient used 
            if (powerLevelInfo[level].MeanGradient > 0)
            {
                // A level that once caused overtemperature is rejected whatever its gradient is.
                if (powerLevelInfo[level].CausedOvertemp)
                {
                    // overtemperature occurred
                    return -1;
                }
                // state variables used for heating 
                double minTempHeat = powerLevelInfo[level].PointMin.Temp - powerLevelInfo[level].PointIn.Temp; // temperature diff for heating
                double minTimeHeat = powerLevelInfo[level].PointMin.Time - powerLevelInfo[level].PointIn.Time;// time diff for heating
                // Judges the level by its gradient only if the rise seen from PointIn to PointMin
                // for this level, or half the mean cooling gradient over that time, would carry
                // the current temperature past lowerTempLimit. Otherwise the level is too weak and
                // 1 is returned.
                if ((currentTemp + minTempHeat > lowerTempLimit)
                    || (currentTemp + (meanCoolingGradient / 2) * minTimeHeat > lowerTempLimit))
                {
                    // not to increase power, because of overshot
                    return CheckIncreaseLevelByGradient(powerLevelInfo[level].MeanGradient);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // using measured gradients
                if (powerLevelInfo[level].MeanGradient < 0)
                {
                    // A negative mean gradient means the temperature fell at this level, so it is
                    // too weak.
                    return 1;
                }
                else
                {
                    // interpolate between measured gradients
                    int lowerLevel = level - 1;
                    int higherLevel = level + 1;
                    while (lowerLevel > 0 && powerLevelInfo[lowerLevel].MeanGradient == 0) lowerLevel--;
                    while (higherLevel < powerLevels && powerLevelInfo[higherLevel].MeanGradient == 0) higherLevel++;
                    // Interpolates linearly between the nearest measured neighbours. For example,
                    // lower level 2 at 0.4 and higher level 6 at 1.2 give level 4 a gradient of
                    // 0.4 + 0.8 * 2 / 4 = 0.8. The searches stop at level 0 and at powerLevels
                    // even when those levels are not measured, so the zero check below is still
                    // needed.
                    if ((higherLevel <= powerLevels) && (lowerLevel >= 0))
                    {
                        // assuming lower and higher level are measured
                        if (powerLevelInfo[lowerLevel].MeanGradient != 0 && powerLevelInfo[higherLevel].MeanGradient != 0)
                        {
                            // ok, we can apply measured or interpolated slope to the power level 
                            double gradient = powerLevelInfo[lowerLevel].MeanGradient + ((powerLevelInfo[higherLevel].MeanGradient - powerLevelInfo[lowerLevel].MeanGradient)
                                * (level - lowerLevel) / (higherLevel - lowerLevel));
                            // check if gradient is ok
                            return CheckIncreaseLevelByGradient(gradient);
                        }
                    }
                    // no gradient defined for this level
                    throw new ArgumentException("No gradient defined for this power level");
                }
            }
        }

        private int CheckIncreaseLevelByGradient(double gradient)
        {
            // A flat or falling gradient can never reach the limits, so more power is needed.
            if (gradient <= 0)
            {
                return 1; // increase level 
            }
            else if ((currentTemp < lowerTempLimit) && ((lowerTempLimit - currentTemp) / gradient > TIME_RETURN_TOLERANCE_BAND))
            {
                return 1;  // increase level
            }
            else
            {
                // too less time till overheat if not reduced 
                double overTemp = (upperTempLimit - currentTemp);
                // The level is accepted only if reaching upperTempLimit takes longer than
                // TIME_BEFORE_REDUCE_AGAIN. For example, 2 degrees of headroom at 0.01 degrees per
                // second gives 200 s.
                double timeOverTemp = overTemp / gradient;
                if (timeOverTemp > TIME_BEFORE_REDUCE_AGAIN)
                {
                    // ok, room for a step
                    return 0;
                }
                else
                {
                    return -1; // decrease level
                }
            }
        }

        /// <summary>
        /// decreases the power level if possible
        /// </summary>
        /// <returns>power level which is allowed</returns>
        private int GetDecreaseLevel()
        {
            // From level 1 or 0 a one-level step down is not offered. The stove is switched off
            // instead.
            if (currentPowerLevel <= 1)
            {
                return 0; // can't be reduced by one level, so switch off first
            }

            // get first level which does not cause overtemerature
            for (int level = currentPowerLevel - 1; level >= 0; level--)
            {
                int setting = -1;

                // Takes the first lower level whose check gives 0 or 1, so a level that would let
                // the temperature fall too fast is still accepted. Levels that cannot be rated
                // keep -1 and are skipped.
                if (powerLevelInfo[level].MeanGradient != 0)
                {
                    setting = CheckDecreaseLevelByGradient(powerLevelInfo[level].MeanGradient);
                }
                else
                {
                    // interpolate between measured gradients
                    int lowerLevel = level - 1;
                    int higherLevel = level + 1;
                    while (lowerLevel > 0 && powerLevelInfo[lowerLevel].MeanGradient == 0) lowerLevel--;
                    while (higherLevel < powerLevels && powerLevelInfo[higherLevel].MeanGradient == 0) higherLevel++;
                    // Here the upper neighbour must not lie above the current level, so
                    // interpolation uses only levels at or below the current one.
                    if ((higherLevel <= currentPowerLevel) && (lowerLevel >= 0))
                    {
                        // assuming lower and higher level are measured
                        if (powerLevelInfo[lowerLevel].MeanGradient != 0 && powerLevelInfo[higherLevel].MeanGradient != 0)
                        {
                            // ok, we can apply measured or interpolated slope to the power level 
                            double gradient = powerLevelInfo[lowerLevel].MeanGradient + ((powerLevelInfo[higherLevel].MeanGradient - powerLevelInfo[lowerLevel].MeanGradient)
                                * (level - lowerLevel) / (higherLevel - lowerLevel));
                            // check if gradient is ok
                            setting = CheckDecreaseLevelByGradient(gradient);
                        }
                    }
                }
                if ((setting == 0) || (setting == 1))
                {
                    return level;
                }
            }

            // go by falback step, down to off at most
            return Math.Max(currentPowerLevel - powerLevelStep, 0);
        }

        private int CheckDecreaseLevelByGradient(double gradient)
        {
            // A gradient above twice GRAD_MISF_NO_GROWTH is still heating clearly, so this lower
            // level is rejected.
            if (gradient > 2 * GRAD_MISF_NO_GROWTH)
            {
                // if there is significant gradient go to previous power level
                return -1;
            }
            else if (gradient >= 0)
            {
                if (currentTemp < upperTempLimit - TEMP_MARGIN_REDUCE_DEFAULT)
                {
                    // existing and small gradient at low temperature measured, this could be an estimated value, ok decrease power
                    return 0;
                }
                else
                {
                    // existing and small gradient but close to high limit, check the slopes of the non closed levels
                    return -1; // go to previous power heat
                }
            }
            else
            {
                // too less time till undershoot if not increased
                double overTemp = (lowerTempLimit - currentTemp);
                // Both gradient and overTemp are negative here when the temperature is above
                // lowerTempLimit, so timeOverTemp is the positive time until the temperature drops
                // below that limit.
                double timeOverTemp = overTemp / gradient;
                if (timeOverTemp > TIME_BEFORE_INCREASE_AGAIN)
                {
                    // ok, room for a step
                    return 0;
                }
                else
                {
                    return 1; // increase power level
                }
            }
        }


        /// <summary>
        /// Gets power level step for a user action
        /// </summary>
        /// <param name="action">One of the ACTION_USER_* codes.</param>
        /// <param name="execute">True to record the action as taken.</param>
        /// <returns>Size of the step, without its sign.</returns>
        protected int GetPowerLevelStep(sbyte action, bool execute)
        {
            // Returns the step size without its sign, so the caller has to know the direction from
            // the action. OFF returns the full current level, and ON returns the absolute target
            // level rather than a difference.
            int step = 0;
            if (action == ACTION_USER_OFF)
            {
                step = -currentPowerLevel;
            }
            else if (action == ACTION_USER_ON)
            {
                step = GetIncreaseLevel(); // first step after switch on independent of inertia
            }
            else
            {
                int index = userActionIndex - 1;
                if (action == ACTION_USER_INCREASE)
                {
                    step = GetIncreaseLevel() - currentPowerLevel;
                    index = userActionIndex - 1;
                    // Walks back over a run of INCREASE and ON actions, so that userActionIndex -
                    // index counts this request together with the consecutive increases before it.
                    while (index >= 0 && (userActionMemory[index] == ACTION_USER_INCREASE || userActionMemory[index] == ACTION_USER_ON))
                    {
                        index--;
                    }
                    if (step >= 1)
                    {
                        switch (userActionIndex - index)
                        {
                            case 1: // first (or last in the last TIME_USER_ACTION_EFFECTIVE seconds)
                                if (percentEstimation < 50)
                                {
                                    // In the first half of the process (percentEstimation < 50)
                                    // and while the target is below half of powerLevels, the step
                                    // is raised by one, capped at powerLevels.
                                    if ((currentPowerLevel + step) < (powerLevels / 2))
                                    {
                                        // double step if still in "low/med"-heating up mode
                                        step = Math.Min(step + 1, powerLevels - currentPowerLevel);
                                    }
                                    else
                                    {
                                        // normal step
                                    }
                                }
                                else
                                {
                                    // In the second half of the process the step is cut by one,
                                    // but it stays at least 1.
                                    step = Math.Max(1, step - 1);
                                }
                                break;
                            case 2: // second consecutive user action, there could be another "norm"-step, so increase this one
                                if (percentEstimation < 50)
                                {
                                    // always double step
                                    step = Math.Min(step + 1, powerLevels - currentPowerLevel);
                                }
                                break;
                            default: // more times, reduce once, perhaps this is user overreaction
                                step = Math.Max(1, step - 1);
                                break;
                        }
                    }
                    else
                    {
                        // Hmm, user wants to increase: tolerate this, perhaps he wants to set the heat plate manually
                        step = Math.Min(1, powerLevels - currentPowerLevel);
                    }                    
                }                        
                else // User wants to reduce the power
                {
                    step = GetDecreaseLevel() - currentPowerLevel;
                }
            }
            // The action is recorded only when the step is executed, so previews do not change the
            // count of consecutive actions. When the memory is full, the oldest action is dropped.
            if (execute)
            {
                if (userActionIndex == userActionMemory.Length)
                {
                    Array.Copy(userActionMemory, 1, userActionMemory, 0, --userActionIndex);
                }
                userActionMemory[userActionIndex] = action;
                userActionIndex++;
            }
            return Math.Abs(step);
        }


        protected void CalculatePowerLevels()
        {
            float heatUpFactor;
            // With boost, the derived levels are scaled by 1.5.
            if (UseBoost())
            {
                heatUpFactor = 1.5f;
            }
            else
            {
                heatUpFactor = 1;
            }

            // The reduced level is the smaller of the factor-based value and the HeatPower_percent
            // share of powerLevels.
            if (cookProcessData != null)
                powerLevelReduced = (int)Math.Min(Math.Round(powerLevels* FACTOR_POWER_REDUCED), Math.Round(powerLevels * cookProcessData.HeatPower_percent / 100d));
            else
                powerLevelReduced = (int)Math.Round(powerLevels * FACTOR_POWER_REDUCED);
            powerLevelMed = (int)Math.Floor(powerLevels / FACTOR_POWER_MED * heatUpFactor);
            powerLevelLow = (int)Math.Ceiling(powerLevels / FACTOR_POWER_LOW * heatUpFactor);
            powerLevelStep = (int)Math.Ceiling(powerLevels / FACTOR_POWER_STEP *heatUpFactor);
            // Every recalculation starts again with the heating part off.
            currentPowerLevel = 0; // start hat part off
        }

        /// <summary>
        /// Gets heat up after overshoot. Uses parameters of food kind default settings
        /// </summary>
        /// <returns>Power level to reduce to.</returns>
        protected virtual int GetReduceLevel()
        {
            int reduceLevel = 0;

            // Combines amount, volume factor and pot size into one load figure. It is also used in
            // UseBoost, and both places have to stay in step.
            float foodFactor = (float)cookProcessData.FoodAmount * .01f * cookProcessData.VolumeFactor * (int)cookProcessData.Potsize;
            switch (cookProcessData.Foodkind)
            {
                case FoodKind.pasty:
                    reduceLevel = powerLevelLow;
                    break;
                case FoodKind.liquid:
                    reduceLevel = powerLevelLow;
                    break;
                case FoodKind.small_pieces:
                    reduceLevel = powerLevelMed;
                    if (foodFactor > FOOD_SMALL_AMOUNT_BIG)
                    {
                        reduceLevel = Math.Min(powerLevels - powerLevelStep, reduceLevel + powerLevelStep);
                    }
                    else if (foodFactor < FOOD_SMALL_AMOUNT_SMALL)
                    {
                        reduceLevel = Math.Max(1, reduceLevel - powerLevelStep);
                    }
                    break;
                case FoodKind.big_pieces:
                    if (targetTemperature > TEMP_THRESHOLD_LOW_COOK)
                    {
                        reduceLevel = powerLevelMed;
                    }
                    else
                    {
                        reduceLevel = powerLevelLow;
                    }
                    float factorMany = 1;
                    // The amount and volume ratios are each capped at 2, and their product is then
                    // held between 0.5 and 2. For example, a ratio of 1.5 times 0.8 gives 1.2, so
                    // a medium level of 5 becomes 6.
                    factorMany *= Math.Min(foodFactor / FOOD_BIG_AMOUNT_NEUTRAL, 2.0f); // > 1 for FoodAmount > FOOD_BIG_AMOUNT_NEUTRAL, < 1 for FoodAmount< FOOD_BIG_AMOUNT_NEUTRAL
                    factorMany *= Math.Min(FOOD_BIG_VOLFACTOR_NEUTRAL / cookProcessData.VolumeFactor, 2.0f); //  < 1 for VolumeFactor > FOOD_BIG_VOLFACTOR_NEUTRAL, > 1 for VolumeFactor< FOOD_BIG_VOLFACTOR_NEUTRAL
                    factorMany = Math.Max(Math.Min(factorMany, 2), 0.5f); // 0.5 < manyFoodfactor < 2
                    reduceLevel = (int)Math.Round(reduceLevel * factorMany);
                    // The level is kept between 1 and the smaller of powerLevels - powerLevelStep
                    // and twice powerLevelMed.
                    reduceLevel = Math.Min(Math.Max(1, reduceLevel), Math.Min(powerLevels- powerLevelStep , 2* powerLevelMed));
                    break;
                default:
                    // should not happen 
                    break;
            }
            // An unknown food kind gives 0.
            return reduceLevel;
        }

        /// <summary>
        /// Checks if boost should be used
        /// </summary>
        /// <returns>True when boost is to be used.</returns>
        protected bool UseBoost()
        {
            if (myStoveSettings != null && cookProcessData != null)
            {
                if (myStoveSettings.HasBoost)
                {
                    if (cookProcessData.Foodkind != FoodKind.pasty && cookProcessData.CookTemp_C > TEMP_THRESHOLD_LOW_COOK)
                    {
                        float foodAmountFactor = (float)cookProcessData.FoodAmount * .01f * cookProcessData.VolumeFactor * (int)cookProcessData.Potsize;
                        if (foodAmountFactor > FOOD_AMOUNT_USE_BOOST)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Decides if turn off temperature is reached.
        /// </summary>
        /// <param name="remTime">Remaining cook time in seconds.</param>
        /// <returns>True to turn off directly.</returns>
        protected virtual bool GetTurnOffDirectly(double remTime)
        {
            bool turnOffDirectly = false;

            // Turns off directly only while the temperature is still rising and RATIO_MASS_GRAD /
            // meanHeatingGradient * powerFactor is longer than the remaining time plus
            // TIME_COOLING_BIG_MARGIN. A meanHeatingGradient of zero gives infinity, which passes
            // the test.
            if (currentGrad > 0 // is temperature still rising
                && RATIO_MASS_GRAD / meanHeatingGradient * powerFactor > remTime + TIME_COOLING_BIG_MARGIN)// will cooking restart again if set off a little earlier
            {
                turnOffDirectly = true;
            }

            return turnOffDirectly;
        }
    }
}
