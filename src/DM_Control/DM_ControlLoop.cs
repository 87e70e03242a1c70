/*
 * Runs the cooking controller once per temperature sample and advances it through its control
 * states. Each call first updates the clock, the temperature and gradient regressions, maxT and
 * the time bookkeeping. It then runs the case for the current state, which may change the state,
 * the power level or the pending message in infoMessage. Last, the fault checks run and the
 * temperature, the times and the state are published, with the message shown after all the values.
 * TurnOffByUser and ChangePowerLevel change the shared power-level state, and ChangePowerLevel
 * sets forceShortRegression, which the next sample's regression uses and clears. StoveHeatSuffices
 * decides, while heating, between turning the stove off and reducing the power.
 */
using System;

namespace DM_Control
{
  public partial class DM_Control
  {
    /// <summary>Per-sample state machine of the controller: takes one temperature reading, advances
    /// the clock, gradients and cook time, walks the control states and raises the notifications.</summary>
    /// <param name="tempIn">Temperature reading, already stretched above 100 C.</param>
    /// <param name="timestamp">Time of the reading in seconds.</param>
    protected void ControlLoop(float tempIn, double timestamp)
    {
      // The first sample of a cook defines time 0; every later one advances the clock by the
      // interval measured in ControlLoopSupervision.
      if (state != DM_State.Init) time += sampleInterval;
      // prevGrad must be copied before the regression overwrites currentGrad, so it always holds
      // the previous sample's gradient.
      prevGrad = currentGrad;
      currentTemp = tempIn;
      currentGrad = LSE_Temperature.GetGrad(currentTemp, time, forceShortRegression);
      // The flag that ChangePowerLevel sets is used for exactly one regression, the first sample
      // after a power change, and is cleared here.
      forceShortRegression = false;
      localGrad = LSE_LocalGrad.GetGrad(currentTemp, time, false);
      // Feeds the gradient itself into a second regression; the result is discarded, so this call
      // only advances that regression's internal state.
      LSE_Gradient.GetGrad(currentGrad, time, false);
      // Read here and used by ValveDetection in the Heating case.
      int nPoints = LSE_Temperature.GetNumOfRegressionPoints();
      // maxT is the cook phase's maximum; from steaming on it follows the falling temperature, so
      // the release of steam is not taken for an opened lid.
      if (currentTemp > maxT || state >= DM_State.SteamingEnter) maxT = currentTemp;

      // Skipped on the Init sample because the clock has not started yet.
      if (state != DM_State.Init) TimeManagement();
      // Seconds of cook time left, for example 10 min with 420 s elapsed gives 180 s. It can go
      // negative, and the state cases see the negative value because the clamp to zero comes only
      // before publishing.
      double remTime = cookProcessData.CookTime_min * 60f - elapsedCookingTime;
      CalculateCoolSpeedFactor(remTime);
      EstimateCoolGrad();
      ManageCookRatio(remTime);

      // The state before the switch; the transient case compares against it to see whether
      // TurnOffManagement has already moved on.
      oldState = state;
      switch (state)
      {
        case DM_State.Init:
          T_start = currentTemp;
          maxT = currentTemp;
          // Only the call's side effect is used; the returned step is ignored.
          GetPowerLevelStep(ACTION_USER_ON, true);
          UserMessages turnOn = UserMessages.TurnOn;
          powerFactor = FACTOR_POWER_FULL;
          currentPowerLevel = powerLevels;
          // Boost keeps the top level and changes only the factor. Below the low-cook threshold,
          // both the level and the factor are reduced.
          if (UseBoost())
          {
            powerFactor = FACTOR_BOOST;
            turnOn = UserMessages.TurnOnBoost;
          }
          else if (targetTemperature < TEMP_THRESHOLD_LOW_COOK)
          {
            powerFactor = FACTOR_POWER_REDUCED;
            currentPowerLevel = powerLevelReduced;
          }
          // Pasty food overrides only the level and the message, so powerFactor keeps whatever was
          // chosen above.
          if (cookProcessData.Foodkind == FoodKind.pasty)
          {
            currentPowerLevel = powerLevelReduced;
            turnOn = UserMessages.TurnOnPasty;
          }
          infoMessage = CreateOrdinaryMessageEventArgs(turnOn, PLAY_SOUND, SHOW_BUTTON, currentPowerLevel);
          // Init lasts one sample; from Ready the controller waits for the user to switch on.
          state = DM_State.Ready;
          ResetCookRatio();
          NotifyStart();
          break;

        case DM_State.Ready:
          // The stove was turned on without confirming the instruction.
          if (currentTemp > T_start + TEMP_THRESHOLD_START_HEAT)
          {
            ClearDisplayedCommand();
            state = DM_State.Heating;
            // Opens the level's record with the start temperature at the time the rise was
            // detected.
            powerLevelInfo[currentPowerLevel].PointIn = new TemperaturePoint(T_start, time);
          }
          break;

        case DM_State.Heating:
          infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.HeatUp);
          GradientControl();
          ValveDetection(nPoints);
          CalculateHeatAbsorption();
          // A falling gradient counts as zero, so the overshoot estimate never goes below that of
          // a still pot.
          heatOvershootEstimation = EstimateOvershoot(Math.Max(currentGrad, 0));
          turnOffTemp = upperTempLimit - (valveEarlyFlag ? TEMP_OVS_CORRECTION_VALVE_EARLY : 0);
          // Short cook times can end while the pot is still heating up.
          TurnOffManagement(remTime, TIME_COOLING_DEFAULT);
          // TurnOffManagement may already have turned the stove off, and then the heat-up check
          // must not run.
          if (state != DM_State.Heating) break;
          // The controller acts before the limit by the expected overshoot. For example, a
          // turn-off temperature of 115 with an overshoot of 3 triggers at 112.
          float heatThreshold = turnOffTemp - heatOvershootEstimation;
          if (currentTemp >= heatThreshold)
          {
            reduceTimer.ResetPrediction();
            // The stove is turned off when the cook ends directly, when no lower level exists, or
            // when the stove's stored heat alone carries the rest of the cook.
            if (GetTurnOffDirectly(remTime) || GetReduceLevel() < 1 || StoveHeatSuffices(remTime))
            {
              TurnOffByUser();
            }
            else
            {
              GetPowerLevelStep(ACTION_USER_DECREASE, true);
              ChangePowerLevel(GetReduceLevel());
              state = DM_State.LowPowerEnterFromHeating;
              infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Reduce, PLAY_SOUND, SHOW_BUTTON, currentPowerLevel);
            }
          }
          else if (currentGrad > 0)
          {
            // Seconds until the threshold, for example 6 degrees at 0.1 per second gives 60 s;
            // reduceTimer turns this into the countdown shown once it is within alertTime.
            int tt = reduceTimer.NewPrediction((heatThreshold - currentTemp) / currentGrad);
            if (tt <= alertTime) infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Reduce_info, RoundTo5sec(tt));
          }
          break;

        case DM_State.LowPowerEnterFromHeating:
          // Each Enter state stamps the time of the request and moves on in the same sample.
          turnDownTime = (int)time;
          state = DM_State.LowPowerTransientFromHeating;
          break;

        case DM_State.LowPowerEnterFromOff:
          requestTime = (int)time;
          state = DM_State.LowPowerTransientFromOff;
          break;

        case DM_State.LowPowerTransientFromHeating:
        case DM_State.LowPowerTransientFromOff:
          infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Simmer);
          GradientControl();
          TurnOffManagement(remTime, TIME_COOLING_DEFAULT);
          // A state change by TurnOffManagement ends this sample's work here.
          if (state != oldState) break;
          // The pot has reacted to the new power level once the temperature turns, or after the
          // stove's reaction time.
          bool settled = state == DM_State.LowPowerTransientFromHeating ?
            currentGrad <= 0 || time - turnDownTime > TIME_TURN_DOWN_TEMP_FALL :
            currentGrad > 0 || time - requestTime > TIME_TURN_ON_TEMP_RISE;
          if (settled)
          {
            state = DM_State.LowPowerControl;
            beenAtStateLow = true;
            // The wave detection starts afresh once the pot has settled at the new level.
            waveReset();
          }
          break;

        case DM_State.LowPowerControl:
          infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Simmer);
          GradientControl();
          WaveRecognition();
          CalculateHeatAbsorption();
          // Only falling samples update the cooling estimate, so it keeps the last real cooling
          // gradient.
          if (currentGrad < 0) coolGradEstimation = currentGrad;
          heatOvershootEstimation = EstimateOvershoot(Math.Max(currentGrad, 0));
          TurnOffManagement(remTime, TIME_COOLING_DEFAULT);
          if (state != DM_State.LowPowerControl) break;
          double timeTillOverheat = EstimateTimeTillOverheat();
          if (timeTillOverheat < TIME_TO_OVERHEAT_DEFAULT)
          {
            int tt = reduceTimer.NewPrediction(timeTillOverheat);
            // A prediction under half a sample period means the limit would be passed before the
            // next reading, so the controller acts now.
            if (tt < SAMPLE_TIME / 2)
            {
              reduceTimer.ResetPrediction();
              int step = GetPowerLevelStep(ACTION_USER_DECREASE, true);
              // A step that would go below level 1 turns the stove off instead; for example, level
              // 2 with a step of 2 turns it off.
              if (currentPowerLevel - step < 1)
              {
                TurnOffByUser();
              }
              else
              {
                ChangePowerLevel(currentPowerLevel - step);
                // After ChangePowerLevel, currentPowerLevel is the new level, so adding the step
                // back marks the level just left.
                powerLevelInfo[currentPowerLevel + step].CausedOvertemp = true;
                // The state stays LowPowerControl, so only the time stamp of the turn-down is
                // refreshed.
                turnDownTime = (int)time;
                infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Reduce, PLAY_SOUND, SHOW_BUTTON, currentPowerLevel);
              }
            }
            else if (tt <= alertTime)
            {
              infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Reduce_info, RoundTo5sec(tt));
            }
          }
          else
          {
            reduceTimer.ResetPrediction();
            // Falling towards the lower band edge while enough cook time is left: increase.
            if (currentGrad < 0 && remTime > TIME_REMAINING_NOT_INCREASE)
            {
              // Time until the lower band edge while falling. For example, 3 degrees above the
              // edge at -0.05 per second gives 60 s.
              int tt = turnOnTimer.NewPrediction((lowerTempLimit - currentTemp) / currentGrad);
              if (tt < SAMPLE_TIME / 2)
              {
                turnOnTimer.ResetPrediction();
                int step = GetPowerLevelStep(ACTION_USER_INCREASE, true);
                // Raises the level by at least one, capped at the top level.
                ChangePowerLevel(Math.Min(powerLevels, currentPowerLevel + Math.Max(1, step)));
                requestTime = (int)time;
                infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Increase, PLAY_SOUND, SHOW_BUTTON, currentPowerLevel);
              }
              else if (tt <= alertTime)
              {
                infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Increase_info, RoundTo5sec(tt));
              }
            }
            else
            {
              // The countdown is dropped whenever the temperature is not falling or too little
              // time is left.
              turnOnTimer.ResetPrediction();
            }
          }
          break;

        case DM_State.PowerOffEnter:
          requestTime = (int)time;
          beenAtStateOff = true;
          state = DM_State.PowerOffTransient;
          break;

        case DM_State.PowerOffTransient:
          infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SubseqCook);
          // SteamStartControl still runs on the sample that switches to PowerOffControl.
          if (currentGrad < 0 || time - requestTime > TIME_TURN_DOWN_TEMP_FALL) state = DM_State.PowerOffControl;
          SteamStartControl(remTime);
          break;

        case DM_State.PowerOffControl:
          infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SubseqCook);
          // Level 0 is the off level; its record collects only falling samples.
          if (currentGrad < 0) meanCoolingGradient = powerLevelInfo[0].newValues(currentGrad, currentTemp, time);
          if (currentTemp > upperTempLimit + TEMP_TOO_HIGH_OFFSET && currentGrad > 0)
          {
            // The stove's stored heat still drives the temperature up: take the pot off the stove.
            state = DM_State.OffTheStove;
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.OffRemove, PLAY_SOUND, SHOW_BUTTON);
            break;
          }
          // Heat again when the cooling from here no longer covers the cook time left, the
          // counterpart of the turn-off time in TurnOffManagement.
          double coolingCredit = Math.Max(0, EstimateCoolTime(currentTemp, lowerTempLimit) - TIME_COOLING_SMALL_MARGIN);
          if (currentGrad < 0 && remTime - coolingCredit > TIME_BEFORE_INCREASE_AGAIN)
          {
            // The target lies TEMP_TOO_LOW_OFFSET below the band, so the controller lets the
            // temperature dip slightly before asking for heat.
            int tt = turnOnTimer.NewPrediction((lowerTempLimit - TEMP_TOO_LOW_OFFSET - currentTemp) / currentGrad);
            if (tt < SAMPLE_TIME / 2)
            {
              turnOnTimer.ResetPrediction();
              // Switching on again uses at least level 1.
              ChangePowerLevel(Math.Max(1, GetPowerLevelStep(ACTION_USER_ON, true)));
              state = DM_State.LowPowerEnterFromOff;
              infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.OnAgain, PLAY_SOUND, SHOW_BUTTON, currentPowerLevel);
              // Leaving here skips SteamStartControl on the sample that requests heating.
              break;
            }
            if (tt <= alertTime) infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.OnAgain_info, RoundTo5sec(tt));
          }
          else
          {
            turnOnTimer.ResetPrediction();
          }
          SteamStartControl(remTime);
          break;

        case DM_State.OffTheStove:
          infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Overtemperature);
          // Once back below the target, the pot passes through the off states again.
          if (currentTemp < targetTemperature)
          {
            state = DM_State.PowerOffEnter;
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.BackOnStove, PLAY_SOUND, SHOW_BUTTON);
          }
          else
          {
            SteamStartControl(remTime);
          }
          break;

        case DM_State.SteamingEnter:
          // Timing of the steam phase counts from steamingStartTime rather than from the current
          // sample.
          requestTime = steamingStartTime;
          SteamGradientAverage();
          // Steaming counts as started once the temperature has fallen TEMP_FALL_COOL_START below
          // its value before steaming.
          if (currentTemp < tempBeforeSteaming - TEMP_FALL_COOL_START) state = DM_State.SteamingControl;
          break;

        case DM_State.SteamingControl:
        case DM_State.WaitForPressureless:
          SteamGradientAverage();
          if (remTime > 0 && cookProcessData.CoolingBehaviour == Cooling.passive)
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.WaitForReady);
          else if (state == DM_State.WaitForPressureless)
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.WaitPressureless);
          else if (cookProcessData.CoolingBehaviour == Cooling.fast)
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingFast);
          else if (cookProcessData.CoolingBehaviour == Cooling.slow)
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingSlow);
          else
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Cooling);
          if (state == DM_State.SteamingControl)
          {
            // SteamingControl ends when the temperature is within the tolerance above boiling, and
            // the wait for pressure release begins.
            if (currentTemp <= boilTemp + TEMP_TOL_PRESSURELESS) state = DM_State.WaitForPressureless;
          }
          else if (currentTemp < boilTemp - TEMP_TOL_PRESSURELESS && (remTime <= 0 || currentTemp < TEMP_COOK_WEIGHT_ZERO))
          {
            // Pressureless: the pot may be opened.
            safeToOpen = true;
            state = DM_State.CookingEnd;
            infoMessage = CreateOrdinaryMessageEventArgs(remTime <= 0 ? UserMessages.CookingEnd : UserMessages.CookingEndedEarly,
                                                         PLAY_SOUND, SHOW_BUTTON);
          }
          break;

        case DM_State.CookingEnd:
          // CookingEnd lasts one sample so that its message is published, then the loop ends.
          state = DM_State.Terminate;
          break;
      }

      // The fault checks are skipped while waiting for the user to switch on and after the end.
      if (state != DM_State.Ready && state != DM_State.Terminate)
      {
        MisfunctionManager();
        ErrorHandler();
      }

      // Above 100 C the reading was stretched for the control; the real temperature is shown.
      NotifyTemperature(currentTemp > 100 ? (currentTemp - 100) / FACTOR_TEMP_STRETCH + 100 : currentTemp);
      NotifyPercent(percentEstimation);
      // The clamp comes after the state logic, so only the published values never go negative.
      remTime = Math.Max(0, remTime);
      NotifyCookTime((int)remTime);
      NotifyTotalTime(RoundToWholeMinutes(totCookingTimer.NewPrediction(TotCookTime_getTotalTime(remTime)), 5));
      NotifyHeatUpTime(heatTimeTimer.NewPrediction(TotCookTime_estimateHeating()));
      NotifySteamTime(steamTimeTimer.NewPrediction(TotCookTime_coolingSelection(remTime, true)));
      // The next interaction is a pending instruction's countdown, else the end of the current phase.
      if (infoMessage.TimeInfo > 0)
        NotifyNextInteractionTime(infoMessage.TimeInfo.Value);
      else if (state <= DM_State.Heating)
        NotifyNextInteractionTime(heatTimeTimer.GetPrediction());
      else if (state < DM_State.SteamingEnter)
        NotifyNextInteractionTime((int)remTime);
      else
        NotifyNextInteractionTime(steamTimeTimer.GetPrediction());
      // Runs after all the values are published, with the infoMessage chosen by this sample.
      DisplayNewMessage();
      NotifyState(state);
      // Kept last so that, during the next sample, prevTemp is this sample's reading.
      prevTemp = currentTemp;
    }

    /// <summary>Tells the user to turn the stove off; the pot then cooks on with the stove's heat.</summary>
    private void TurnOffByUser()
    {
      // Only the side effect of the step lookup is used here.
      GetPowerLevelStep(ACTION_USER_OFF, true);
      // Level 0 gets its own record, which PowerOffControl fills with cooling samples.
      ChangePowerLevel(0);
      state = DM_State.PowerOffEnter;
      infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.TurnOff, PLAY_SOUND, SHOW_BUTTON);
    }

    /// <summary>Closes the current power level's record and opens the new one's.</summary>
    private void ChangePowerLevel(int level)
    {
      // Closing the old record must happen before currentPowerLevel changes, since the index
      // selects the record.
      powerLevelInfo[currentPowerLevel].PointOut = new TemperaturePoint(currentTemp, time);
      currentPowerLevel = level;
      powerLevelInfo[currentPowerLevel].PointIn = new TemperaturePoint(currentTemp, time);
      // The next sample's temperature regression uses this flag once.
      forceShortRegression = true;
    }

    /// <summary>Energy equation at the turn-down: the heat stored in the stove covers what the food
    /// still absorbs plus the pot's losses until the end of the cook time.</summary>
    private bool StoveHeatSuffices(double remTime)
    {
      // Stored heat is mass times specific heat times the temperature gap; for example, with mass
      // 2, heat capacity 0.5 and a gap of 100, the stored heat is 100.
      double stoveHeat_kJ = MASS_STOVE * SPECIFIC_HEAT_CAPACITY_IRON * (TEMP_STOVE - currentTemp);
      // Watts times seconds divided by 1000 gives kJ, and a negative remTime counts as zero loss.
      return stoveHeat_kJ > remainingHeatFood + GetHeatLoss_W(currentTemp, currentPowerLevel) * Math.Max(0, remTime) / 1000;
    }
  }
}
