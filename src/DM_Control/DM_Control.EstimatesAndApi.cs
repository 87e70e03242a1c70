using System;
using System.Diagnostics;
namespace DM_Control
{
  public partial class DM_Control
  {
    /// <summary>Estimates the cooling time from current temperature, consedering steam behaviour.</summary>
    /// <param name="steamStartT">Temperature the cooling starts from.</param>
    protected int TotCookTime_estimateCooling(double steamStartT, double calcCoolGrad, double remCookTime)
    {
      int coolTime;
      if (cookProcessData.CoolingBehaviour == Cooling.passive)
      {
        if (targetTemperature < TEMP_COOK_START)
        {
          coolTime = 0;
        }
        else
        {
          // This gives the passive cooling time as the temperature span from steam start down to
          // boiling, divided by the cooling gradient. Example: with 120 to 100 and a gradient of
          // -0.1/s, the result is 200 s. The gradient sign decides the sign of the result, which
          // is floored at 0 on return.
          coolTime = (int)((boilTemp - steamStartT) / calcCoolGrad);
        }
      }
      else
      {
        // With active cooling, the forecast is used unless the pot is in steaming control and
        // cooling, that is with a gradient of 0 or less.
        if (state != DM_State.SteamingControl || calcCoolGrad > 0)
        {
          coolTime = steamForecast.ForecastCoolingTime(steamStartT);
        }
        else
        {
          // While steaming, the forecast is used only when the gradient rose since the last sample
          // and the parabola fit has not started yet. Otherwise the measured-data calculation is
          // used.
          if (calcCoolGrad > prevGrad && !steamForecast.IsStarted())
          {
            coolTime = steamForecast.ForecastCoolingTime(steamStartT);
          }
          else
          {
            coolTime = steamForecast.CalculateCoolingTime(steamStartT, time);
          }
        }
      }
      // Liquid and pasty food scale the estimate; other kinds and null keep it unchanged.
      if (cookProcessData.Foodkind != null)
        switch ((FoodKind)cookProcessData.Foodkind)
        {
          case FoodKind.liquid:
            coolTime = (int)(coolTime * COEFF_COOLTIME_ESTIM_LIQUID);
            break;
          case FoodKind.pasty:
            coolTime = (int)(coolTime * COEFF_COOLTIME_ESTIM_PASTY);
            break;
        }
      // Cooling time overlapping the remaining cook time counts towards cooking. Only a weighted
      // share of the cooling time, capped by the remaining cook time, is subtracted. Fast cooling
      // gets no credit.
      if (remCookTime > 0)
      {
        switch (cookProcessData.CoolingBehaviour)
        {
          case Cooling.passive:
            coolTime -= (int)Math.Min(remCookTime, coolTime * COEFF_COOL_TIME_WHEIGHT_PASSIVE);
            break;
          case Cooling.slow:
            coolTime -= (int)Math.Min(remCookTime, coolTime * COEFF_COOL_TIME_WHEIGHT_STEAM);
            break;
        }
      }
      return Math.Max(0, coolTime);
    }
    /// <summary>Estimats the total heating time until target temperature is reached..</summary>
    protected int TotCookTime_estimateHeating()
    {
      int heatTime;
      CalculateMainRampGrad();
      // In the Heating state the reached flag is cleared on every call, so it is re-evaluated from
      // the current temperature.
      if (state == DM_State.Heating) heatingTemperatureReached = false;
      // Heating counts as done once the temperature reaches the turn-off temperature minus the
      // expected overshoot, not the turn-off temperature itself.
      float heatThreshold = turnOffTemp - heatOvershootEstimation;
      if (!heatingTemperatureReached &&
          (state <= DM_State.SteamingCoolEnter || state >= DM_State.CollectMeasureData ||
           userActionIndex <= 2))
      {
        if (currentTemp < heatThreshold)
        {
          if (heatingEnterByButton)
          {
            if (state <= DM_State.SteamingCoolEnter || state >= DM_State.CollectMeasureData)
            {
              // The temperature is extrapolated from the point where the current power level was
              // entered, using the forecast gradient scaled by the power factor.
              double projectedTemp =
                powerLevelInfo[currentPowerLevel].PointIn.Temp +
                (time - powerLevelInfo[currentPowerLevel].PointIn.Time) * forecastGradient * powerFactor;
              // this branch is for the case when pot type was newly detected and a sort of regression was done for estimating the temperature gradient
              if (projectedTemp < (heatThreshold + currentTemp) / 2)
              {
                heatTime = (int)((heatThreshold - Math.Max(projectedTemp, currentTemp)) / (forecastGradient * powerFactor));
              }
              else
              {
                // The projection is at or above the midpoint of the threshold and the current
                // temperature, so a projection that runs ahead is not trusted. The remaining span
                // is measured from the midpoint of the lower limit and the current temperature
                // instead.
                heatTime = (int)((heatThreshold - (lowerTempLimit + currentTemp) / 2) / (forecastGradient * powerFactor));
              }
            }
            else
            {
              // Outside the listed states, heating is estimated only up to the lower limit, using
              // the mean of the forecast and measured gradients. A zero sum makes the division
              // non-finite before the int cast.
              heatTime = (int)((lowerTempLimit - currentTemp) / ((forecastGradient * powerFactor + currentGrad) / 2));
            }
          }
          else
          {
            heatTime = (int)((heatThreshold - currentTemp) / (forecastGradient * powerFactor));
          }
          return (heatTime);
        }
        else
        {
          heatingTemperatureReached = true;
          heatTime = 0;
          return (heatTime);
        }
      }
      else
      {
        heatingTemperatureReached = true;
        return (0);
      }
    }
    /// <summary>Calculates the main ramp gradient for the temperature after boiling. Used for time estimations.</summary>
    protected void CalculateMainRampGrad()
    {
      //calculate gradient for heat up time estimation
      if (topPoint.Time == 0)
      {
        // check if foot point had been detected
        if (footPoint.Time == 0)
        {
          FootPointDetection();
          if (time != 0)
          {
            // Before a foot point exists, the ramp is averaged from the start temperature over all
            // elapsed time. Time 0 is guarded to avoid division by zero.
            mainRampGrad = (currentTemp - T_start) / time;
          }
          else
          {
            mainRampGrad = 0;
          }
        }
        else
        {
          if (time != footPoint.Time)
          {
            mainRampGrad = (currentTemp - footPoint.Temp) / (time - footPoint.Time);
          }
          else
          {
            mainRampGrad = 0;
          }
        }
        // Top-point detection runs only while no top point is known. Once it is set, the
        // foot-to-top slope is fixed for the rest of the run.
        TopPointDetection();
      }
      else
      {
        // foot and top point detected, use it for a more precise estimate
        mainRampGrad = (topPoint.Temp - footPoint.Temp) / (topPoint.Time - footPoint.Time);
      }
    }
    /// <summary>Detects the TEMPERATURE_TOP_POINT from LSE object.</summary>
    protected void TopPointDetection()
    {
      const int MIN_TIMESPAN_RATIO_FOOT_TOP = 3;
      if (topPoint.Time == 0 && currentTemp > boilLimitLow)
      {
        // A top point is only accepted after more than 3 sample periods of elapsed time, so an
        // early reading above the boil limit is not taken as the top.
        if (time / SAMPLE_TIME > MIN_TIMESPAN_RATIO_FOOT_TOP)
        {
          topPoint.Time = time;
          topPoint.Temp = currentTemp;
          // A foot temperature of 0, or a foot at the same instant as the top, would make the ramp
          // meaningless. The foot is replaced by the regression's zero intercept in that case, the
          // regression's value at time 0.
          if (footPoint.Temp == 0 || topPoint.Time == footPoint.Time)
          {
            // footPoint was missed, correct it by estimating backwards in time using linear regression
            footPoint.Temp = LSE_Temperature.GetZeroIntercept();
            footPoint.Time = 0;
          }

        }
      }
    }
    /// <summary>Detects the TEMPERATURE_FOOT_POINT from measurement data.</summary>
    protected void FootPointDetection()
    {
      // detect temperature foot point as the point where the start heating threshold is exceeded
      if (footPoint.Time == 0 && currentTemp > T_start + TEMP_THRESHOLD_START_HEAT)
      {
        footPoint.Time = time;
        footPoint.Temp = currentTemp;
      }
    }
    /// <summary>
    /// Manages the progress indication of cooking.
    /// </summary>
    /// <param name="remTime">Remaining cook time in seconds.</param>
    protected void ManageCookRatio(double remTime)
    {
      // ManageCookRatio manages the progress indication of cooking.
      // final cook ratio display after cooking is displayed within cookingend state
      switch (state)
      {
        case DM_State.Init:
          percentMaximum = TotCookTime_getTotalTime(remTime);
          percentEstimation = percentEstimator.NewPrediction(0);
          break;
        case DM_State.Ready:
          percentEstimation = percentEstimator.NewPrediction(0);
          break;
        case DM_State.CookingEnd:
        case DM_State.Terminate:
          percentEstimation = 100;
          break;
        default:
          if (gradientIsAvailable)
          {
            // Progress equals elapsed relevant time over elapsed plus remaining total time, capped
            // at 99 so that 100 is only shown in CookingEnd or Terminate. Example: 600 s elapsed
            // and 1800 s remaining gives 25.
            percentEstimation =
              percentEstimator.NewPrediction
                (Math.Min(99,
                          ((time - notRelevantTime) * 100 /
                           (time - notRelevantTime + TotCookTime_getTotalTime(remTime)))));
          }
          else
          {
            if (currentTemp > T_start + TEMP_THRESHOLD_START_HEAT)
            {
              // Without a gradient, progress is taken against percentMaximum, which was fixed in
              // Init.
              percentEstimation = percentEstimator.NewPrediction(Math.Min(99,
                                                                          ((time - notRelevantTime) / percentMaximum * 100)));
            }
            else
            {
              // for indication of cooking progress even when temperature gradient is not available, use pessimistic anticipation
              percentEstimation = percentEstimator.NewPrediction(Math.Min((time - notRelevantTime) / percentMaximum * 100,
                                                                          PERCENT_PREDICTION_DEFAULT_NO_DATA));
            }
            // The gradient estimate is treated as usable once the temperature has risen far enough
            // above start, or the state is past steaming-cool entry, except during a pause. After
            // that the first branch is used from then on.
            if (currentTemp > T_start + TEMP_FORECAST_PRECISE || 
              (state > DM_State.SteamingCoolEnter && state != DM_State.Pause))
              gradientIsAvailable = true;
          }
          break;
      }
    }
    /// <summary>Sets the target temperature within its limits and derives the temperature band, cook weight and cooling from it.</summary>
    /// <param name="newTargetT">Requested target temperature in °C.</param>
    protected float SetTargetTemperature(float newTargetT)
    {
      float prevTargetT = targetTemperature;
      // The order matters: the global maximum is applied first, then the lock window, then the
      // global minimum, so the minimum wins over the lock window.
      newTargetT = Math.Min(newTargetT, TEMP_TARGET_MAX);
      float limitedTargetT;
      if (lockTargetTemperature)
      {
        newTargetT = (float)Math.Min(newTargetT, lockedTargetTemp + TEMP_TARGET_CHANGE_MAX);
        newTargetT = (float)Math.Max(newTargetT, lockedTargetTemp - TEMP_TARGET_CHANGE_MAX);
        limitedTargetT = Math.Max(newTargetT, TEMP_TARGET_MIN);
      }
      else
      {
        limitedTargetT = Math.Max(newTargetT, TEMP_TARGET_MIN);
        // limit target temperature inside threshold when cooking is in progress
        lockedTargetTemp = limitedTargetT;
      }
      cookProcessData.CookTemp_C = (int)limitedTargetT;
      targetTemperature = limitedTargetT;
      if (targetTemperature - 2 * TEMP_TARGET_TOLERANCE > TEMP_THRESHOLD_LOW_COOK)
      {
        // The fixed cook weight doubles for every 10 degrees the tolerance-reduced target lies
        // below TEMP_COOK_WEIGHT_FIXED.
        cookWeightFixed = Math.Pow(2, (TEMP_COOK_WEIGHT_FIXED - (targetTemperature - TEMP_TARGET_TOLERANCE)) / TEMP_STEP_COOK_WEIGHT_DOUBLE);
      }
      else
      {
        cookWeightFixed = COEFF_COOK_WEIGHT_LOW;
      }
      if (targetTemperature < TEMP_COOK_START)
      {
        upperTempLimit = targetTemperature + TEMP_TOLERANCE_LOWTEMP;
        // Below the cook-start temperature the band spans 3 tolerances below the upper limit;
        // above it, the band spans 2.
        lowerTempLimit = upperTempLimit - 3 * TEMP_TARGET_TOLERANCE;
      }
      else
      {
        upperTempLimit = Math.Min(targetTemperature + TEMP_TARGET_TOLERANCE, TEMP_MAX_ABSOLUTE);
        lowerTempLimit = upperTempLimit - 2 * TEMP_TARGET_TOLERANCE;
      }
      // Cooling must be re-derived after a target change, because slow and fast cooling fall back
      // to passive at low targets.
      SetCoolingBehaviour(coolingBehaviourUserSelection, false);
      if (elapsedCookingTime != 0)
      {
        // Already elapsed cook time is rescaled to the new target. A lower target increases the
        // equivalent elapsed time by the base raised to the difference divided by 10. Example:
        // with a 10 degree drop, the factor is the base itself.
        elapsedCookingTime *= Math.Pow(COEFF_BASIS_TEMP_TRANSFORMATION, (prevTargetT - targetTemperature) / 10);
        ResetCookRatio();
      }
      return targetTemperature;
    }
    /// <summary>resets cook ratio whenever the user makes a change for the cook time.</summary>
    protected void ResetCookRatio()
    {
      double remainingTime = cookProcessData.CookTime_min * 60f - elapsedCookingTime;
      percentMaximum = TotCookTime_getTotalTime(remainingTime);
      totCookingTimer.SetPredictionValue(TotCookTime_getTotalTime(remainingTime));
      steamTimeTimer.SetPredictionValue(TotCookTime_coolingSelection(remainingTime, true));
      heatTimeTimer.SetPredictionValue(TotCookTime_estimateHeating());
      int newChange;
      if ((newChange = CalculatePercentStep()) != percentEstimationStep)
      {
        percentEstimationStep = newChange;
        // The progress estimator is rebuilt only when the step changes. Its previous prediction is
        // then lost, and it is reseeded just below.
        percentEstimator = new PredictionManager(0, -percentEstimationStep, 1, true);
      }
      percentEstimator.SetPredictionValue((int)(Math.Min(99,
                                                         ((time - notRelevantTime) * 100 /
                                                          (time - notRelevantTime + TotCookTime_getTotalTime(remainingTime))))));
    }
    /// <summary>calculates the step of percent progress indication to assure that indicated percent values reach 100 at the end of cooking time.</summary>
    protected int CalculatePercentStep()
    {
      double remainingTime = cookProcessData.CookTime_min * 60f - elapsedCookingTime;
      int lastPercent;
      if (percentEstimator == null)
      {
        lastPercent = 0;
      }
      else
      {
        lastPercent = percentEstimator.GetPrediction();
      }
      // The step must be large enough to reach 100 within the remaining samples, with a floor of
      // 3. Example: at 40 % with 600 s left and a 5 s sample, the step is 1, raised to 3.
      // Remaining time of 0 or less gives an infinite or negative quotient.
      int minStep = (int)Math.Ceiling((100 - lastPercent) / (remainingTime / SAMPLE_TIME));
      minStep = Math.Max(minStep, 3);
      return minStep;
    }
    /// <summary>Sets default gradients for more precise time estimation.</summary>
    protected void SetDefaultGradients()
    {
      // The fill volume equals the pot volume times the fill percentage times the volume factor.
      // It selects the heating gradient class at 0.5 l and 1.8 l.
      float foodFillVolume_l = GetPotVolume_l() * (int)cookProcessData.FoodAmount * 0.01f * cookProcessData.VolumeFactor;
      if (foodFillVolume_l < 0.5f)
      {
        forecastGradient = GRAD_HEATING_FORECAST_SMALL;
      }
      else
      {
        if (foodFillVolume_l < 1.8f)
        {
          forecastGradient = GRAD_HEATING_FORECAST_MEDIUM;
        }
        else
        {
          forecastGradient = GRAD_HEATING_FORECAST_BIG;
        }
      }
      // if stove supports boost it is used for heating, so the temperature increase will be stronger
      if (myStoveSettings != null)
      {
        if (myStoveSettings.HasBoost) forecastGradient *= FACTOR_BOOST;
      }
      // The volume is floored at 0.06 l so that the power law stays finite for tiny or empty
      // fills.
      coolGradCorrFactor = FACTOR_COOL_GRAD_CORRECTION_LIN * Math.Pow(Math.Max(foodFillVolume_l, 0.06),
                                                                   FACTOR_COOL_GRAD_CORRECTION_EXP) / GRAD_COOL_PASSIVE_FORECAST;
    }
    /// <summary>Calculates the boiling temperature of the water considering height above ssa level.</summary>
    protected void CalculateBoilTemperature()
    {
      // The boiling point is modelled as linear in log10 of the pressure. The valve-closing band
      // is derived from it, so this must be recomputed whenever the pressure changes.
      boilTemp = (float)(Math.Log10(airPressure_mbar) * COEFF_PRESSURE_BOIL_TEMP + OFFSET_PRESSURE_BOIL_TEMP);
      boilLimitLow = boilTemp - TEMP_OFFSET_VALVE_CL_LOW;
      boilLimitHigh = boilTemp + TEMP_OFFSET_VALVE_CL_HIGH;
    }
    /// <summary>Inits least square estimator objects.</summary>
    protected void InitLSEObjects()
    {
      LSE_Temperature =
        new LeastSquareEstimator(MIN_N_POINTS, MAX_N_POINTS, VARIANCE_RATIO, NOISE_ACCEPTANCE, SAMPLE_TIME);
      LSE_LocalGrad = new LeastSquareEstimator(MIN_N_POINTS, MIN_N_POINTS, 100d, 10, SAMPLE_TIME);
      LSE_Gradient = new LeastSquareEstimator(MIN_N_POINTS, 10, 100d, 10, SAMPLE_TIME);
    }
    /// <summary>Resets error counters..</summary>
    protected void ResetErrorCounters()
    {
      misfHeatCount = 0;
      misfStagnationCount = 0;
      misfLidOpenCount = 0;
      misfDryStartCount = 0;
    }
    /// <summary>Stretch temperature range for temperatures > 100C, in order to display precise time estimation for target temperatures above 100C.Target temp values will appear close to 100% ,for example 130C appears as about 90%. This is done by _display_ of target temperatures only- values used for control remain the belongig temperatures..</summary>
    /// <param name="tempIn">Measured temperature in °C.</param>
    protected float ExtrapolateTemperature(float tempIn)
    {
      const float TEMP_00 = 100;
      float extTemp;
      if (tempIn <= TEMP_00)
      {
        extTemp = tempIn;
      }
      else
      {
        extTemp = ((tempIn - TEMP_00) * FACTOR_TEMP_STRETCH) + TEMP_00;
      }
      return extTemp;
    }
    /// <summary>Sets controller state to offline.</summary>
    protected void GoOffline()
    {
      stateBeforeOffline = state;
      timeBeforeOffline = (int)time;
      tempBeforeOffline = currentTemp;
      // The pause temperature is set to the last reading, and the clock is advanced one sample so
      // that the offline span is counted from the next sample.
      T_pause = currentTemp;
      time += SAMPLE_TIME;
      messageBeforeOffline = messageToDisplay;
      state = DM_State.Offline;
    }
    /// <summary>Connection reestablished, initialises adequate states and the complete cooking process.</summary>
    protected void GoOnline(float newCorrectTemp)
    {
      // re-inits when cooking process was running already
      InitLSEObjects();
      maxT = newCorrectTemp;
      prevTemp = newCorrectTemp;
      countOfflineSamples = 0;
      offlineTimer.ResetPrediction();
      // Low-power control restarts its turn-down timing at reconnection.
      if (stateBeforeOffline == DM_State.LowPowerControl) turnDownTime = (int)time;
      // elapsed cooking time was not increased, but target temperature may have changed during offline, reasonable to calculate elapsed cooking time during pause to avoid extra jump in cooking progress
      elapsedCookingTime += GetWeightedCookTimeBetween(tempBeforeOffline, newCorrectTemp, 0, (int)(time - timeBeforeOffline));
      // clear potential commands during pause
      ClearDisplayedCommand();
      switch (stateBeforeOffline)
      {
        case DM_State.Heating:
          if (newCorrectTemp < targetTemperature)
            // Cooking process was still heating mode
            state = DM_State.Heating;
          else
          {
            if (newCorrectTemp < targetTemperature + TEMP_TARGET_TOLERANCE)
            {
              // temperature still tolerable, recommend to reduce pot, ignore exact reaching temperature
              if (cookProcessData.Foodkind == FoodKind.big_pieces && cookProcessData.Foodkind != null)
                { // meat should not be cooked too cold, test it with mediumly turned down heat
                currentPowerLevel = powerLevelMed;
              }
              else
              {
                // cooking process could have been completed at desired temperature - its still possible
                currentPowerLevel = powerLevelLow;
              }
              state = DM_State.LowPowerEnterFromHeating;
              infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Reduce, PLAY_SOUND, SHOW_BUTTON, currentPowerLevel);
            }
            else
            {
              //temperature already too high, turn off heat
              state = DM_State.PowerOffEnter;
              currentPowerLevel = 0;
              infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.TurnOff, PLAY_SOUND, SHOW_BUTTON);
            }
          }
          break;
        default:
          if (newCorrectTemp < targetTemperature + TEMP_TARGET_TOLERANCE)
          {
            state = stateBeforeOffline;
            // resume control, before offline mode
            infoMessage = messageBeforeOffline;
            // show the same message again which was on display at the point when using entered offline mode
          }
          else
          {
            // Target temperature is still exceeded, turn off power to enable cooling down
            state = DM_State.PowerOffEnter;
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.TurnOff, PLAY_SOUND, SHOW_BUTTON);
          }
          break;
      }
      messageToDisplay = infoMessage;
      NotifyOrdinaryMessage(messageToDisplay);
    }
    /// <summary>returns the message kind derived from messageID.</summary>
    /// <param name="messageID">Message to classify.</param>
    protected UserMessageKind GetMessageKind(UserMessages messageID)
    {
      UserMessageKind messageKind = UserMessageKind.Undefined;
      // Message IDs up to 999 are status, up to 9999 alerts, up to 99999 commands and up to 100999
      // connection messages. Higher IDs and negative-cast values stay Undefined only when they are
      // above 100999.
      if ((int)messageID <= (int)UserMessageKind.Status) messageKind = UserMessageKind.Status;
      else if ((int)messageID <= (int)UserMessageKind.Alert) messageKind = UserMessageKind.Alert;
      else if ((int)messageID <= (int)UserMessageKind.Command) messageKind = UserMessageKind.Command;
      else if ((int)messageID <= (int)UserMessageKind.Connection) messageKind = UserMessageKind.Connection;
      return (messageKind);
    }
    /// <summary>
    /// Controller version text, with the app version once that is set.
    /// </summary>
    public string Version
    {
      get
      {
        if (appVersion.Equals(""))
        {
          return ("Controller version: " + VERSION_STRING);
        }
        else
        {
          return ("Controller version: " + VERSION_STRING + "; App version: " + appVersion);
        }
      }
      set { appVersion = value; }
    }
    /// <summary>
    /// Number of power levels of the stove; setting it recalculates the derived levels.
    /// </summary>
    public int PowerLevels
    {
      get { return powerLevels; }
      set
      {
        powerLevels = value;
        CalculatePowerLevels();
      }
    }
    /// <summary>
    /// Whether control has been started and not ended.
    /// </summary>
    public bool IsRunning
    {
      get { return isRunning; }
      set { }
    }
    /// <summary>The estimated cooking time in minutes.</summary>
    public int EstimateTotalCookTime_min()
    {
      return
        (int)
        (EstimateHeatingTime() + EstimateCoolTime() +
         EstimateCookTime()).TotalMinutes;
    }
    /// <returns>The estimated total cooking time in seconds (heating, cooking, cooling)..</returns>
    public TimeSpan EstimateTotalCookTime()
    {
      return (EstimateHeatingTime() + EstimateCoolTime() + EstimateCookTime());
    }
    /// <returns>The estimated heating time in seconds..</returns>
    public TimeSpan EstimateHeatingTime()
    {
      double heatTime;
      // consider power factor power factor for boost and inhalf when below 100DegC
      double powerFactor = FACTOR_POWER_FULL;
      if (cookProcessData == null)
        throw new ArgumentNullException("cookProcessData", "ProcessData not defined yet");
      if (myStoveSettings == null)
      {
        powerFactor = 1;
      }
      else
      {
        if (myStoveSettings.HasBoost && cookProcessData.CookTemp_C > TEMP_THRESHOLD_LOW_COOK && UseBoost())
        { 
            powerFactor = FACTOR_BOOST;
        }
        // Below the low-cook threshold, reduced power overrides boost. Exactly at the threshold,
        // neither branch applies and full power stays.
        if (cookProcessData.CookTemp_C < TEMP_THRESHOLD_LOW_COOK)
        {   // low temperature, reduced power needed
          powerFactor = FACTOR_POWER_REDUCED;
        }
      }
      // This estimate runs from an assumed ambient temperature, not from the measured one, up to
      // the target minus tolerance. It is meant for planning before cooking starts.
      heatTime = (targetTemperature - TEMP_TARGET_TOLERANCE - TEMP_AMBIENT) / (forecastGradient * powerFactor);
      return new TimeSpan(0, 0, (int)heatTime);
    }
    /// <returns>The estimated cook time in seconds.</returns>
    public TimeSpan EstimateCookTime()
    {
      return (new TimeSpan(0, 0, (int)(cookProcessData.CookTime_min * 60f)));
    }
    /// <returns>The estimated cool time in seconds..</returns>
    public TimeSpan EstimateCoolTime()
    {
      double coolTime = 0;
      if (cookProcessData == null)
        throw new ArgumentNullException("cookProcessData", "ProcessData not defined yet");
      // Before Init, the cooling forecast and boiling temperature are set up here so that an
      // estimate can be given without starting control.
      if (!isInitialised)
      {
        // Init if not done yet
        steamForecast = new ParabolaFitter(cookProcessData.CoolingBehaviour, SAMPLE_TIME);
        CalculateBoilTemperature();
      }
      coolTime = TotCookTime_coolingSelection(cookProcessData.CookTime_min * 60f, true);
      return (new TimeSpan(0, 0, (int)coolTime));
    }
    /// <summary>calculates the total estimated cooking time including heating, cooking and cooling time (protected version, no seting of stovekind..</summary>
    /// <returns>The estimated total cook in minutes.</returns>
    /// <param name="cpd">Process data.</param>
    public int EstimateTotalCookTime_min(CookProcessData cpd)
    {
      ProcessData = cpd;
      return EstimateTotalCookTime_min();
    }
    /// <summary>Settings of the stove; only those of this controller's stove kind are accepted.</summary>
    public virtual StoveSettings MyStoveSettings
    {
      get { return myStoveSettings; }
      set
      {
        // Only settings for this controller's stove kind are accepted. Power levels are copied and
        // recomputed right away.
        if (value.Stovekind == MY_STOVE_KIND)
        {
          myStoveSettings = value;
          powerLevels = myStoveSettings.PowerLevels;
          CalculatePowerLevels();
        }
        else
        {
          throw new Exception("Wrong stove settings, not possible to continue");
        }
      }
    }
    /// <summary>Height above sea level in metres; setting it also sets the air pressure.</summary>
    public int HeightAboveSeaLevel_m
    {
      get { return heightAboveSeaLevel_m; }
      set
      {
        heightAboveSeaLevel_m = value;
        // calculate height in milli bar using approximation of sea level air preassure and exponential decrease with height
        airPressure_mbar = (int)(1013.25 * Math.Exp(-heightAboveSeaLevel_m / 7990d));
      }
    }
    /// <summary>Air pressure in mbar; setting it also sets the height above sea level.</summary>
    public int AirPressure_mbar
    {
      get { return airPressure_mbar; }
      set
      {
        airPressure_mbar = value;
        // calculate height aobve sea level using approximation of sea level air preassure and exponential decrease with height
        heightAboveSeaLevel_m = (int)(-7990d * Math.Log(airPressure_mbar / 1013.25));
      }
    }
    public CookProcessData ProcessData
    {
      get { return cookProcessData; }
      set
      {
        // The order matters: the pot must be known before the gradients, which depend on its
        // volume, and gradients and cooling selection must exist before SetTargetTemperature,
        // which re-derives cooling from them.
        cookProcessData = value;
        potAttributes = PotInformation.GetPotAttributes(cookProcessData.Potsize);
        SetDefaultGradients();
        coolingBehaviourUserSelection = value.CoolingBehaviour;
        SetTargetTemperature(cookProcessData.CookTemp_C);
        CalculateMisfunctionTolerance();
        emptyPotSpace = ((100 - (int)cookProcessData.FoodAmount) / 100f) * GetPotVolume_l();
        heatCapacityFood = GetFoodHeatCapacity_kJ();
        absorptionRate = GetAbsorptionRate();
        absorbedHeatFood = 0;
        remainingHeatFood = heatCapacityFood;
        food_mass = GetPotVolume_l() * (int)cookProcessData.FoodAmount / 100 * cookProcessData.VolumeFactor;
      }
    }
    /// <summary>Highest target temperature that can be set now.</summary>
    public int TemperatureSettingMax
    {
      get
      {
        if (lockTargetTemperature)
        {
          return (int)Math.Min(TEMP_TARGET_MAX, lockedTargetTemp + TEMP_TARGET_CHANGE_MAX);
        }
        else
        {
          return (int)TEMP_TARGET_MAX;
        }
      }
      set { }
    }
    /// <summary>Lowest target temperature that can be set now.</summary>
    public int TemperatureSettingMin
    {
      get
      {
        if (lockTargetTemperature)
        {
          return (int)Math.Max(TEMP_TARGET_MIN, lockedTargetTemp - TEMP_TARGET_CHANGE_MAX);
        }
        else
        {
          return (int)TEMP_TARGET_MIN;
        }
      }
    }
    /// <summary>
    /// Temperature gradient of the last sample in °C/s.
    /// </summary>
    public double CurrentGradient
    {
      get { return currentGrad; }
      set { }
    }
    /// <summary>
    /// Signal strength of the last reading in dBm.
    /// </summary>
    public int RSSI_Value
    {
      get { return rssi_value; }
    }
    /// <summary>Change of cooking behaviour.</summary>
    /// <param name="coolingBehaviour">Cooling to apply.</param>
    /// <param name="setSelection">True to keep it as the user's choice.</param>
    public void SetCoolingBehaviour(Cooling coolingBehaviour, bool setSelection)
    {
      if (setSelection)
      {
        coolingBehaviourUserSelection = coolingBehaviour;
      }
      switch (coolingBehaviour)
      {
        case Cooling.passive:
          cookProcessData.CoolingBehaviour = Cooling.passive;
          break;
        case Cooling.slow:
          if (targetTemperature > TEMP_THRESHOLD_LOW_COOK)
            cookProcessData.CoolingBehaviour = Cooling.slow;
          else
            cookProcessData.CoolingBehaviour = Cooling.passive;
          break;
        case Cooling.fast:
          if (targetTemperature > TEMP_THRESHOLD_LOW_COOK)
            cookProcessData.CoolingBehaviour = Cooling.fast;
          else  // passive cooling for low temperatures
            cookProcessData.CoolingBehaviour = Cooling.passive;
          break;
        default:
          // Only the local parameter is changed here; process data keeps its previous cooling
          // behaviour.
          coolingBehaviour = Cooling.slow;
          break;
      }
      // Progress and timers are recalculated only after the Ready state, when cooking is under
      // way.
      if (state > DM_State.Ready) ResetCookRatio();
    }
    /// <summary>Sets the cook time; while steaming, enough time left restarts control from Init.</summary>
    /// <param name="cookTime_min">Cook time in minutes.</param>
    public void SetCookingTime(float cookTime_min)
    {
      cookProcessData.CookTime_min = cookTime_min;
      if (state > DM_State.Ready) ResetCookRatio();
      if (state == DM_State.SteamingEnter || state == DM_State.SteamingControl || steamTimer.IsStarted())
      {
        // let it finish now
        double remainingTime = cookProcessData.CookTime_min * 60f - elapsedCookingTime;
        // If more than the given fraction of the cook time would remain after cooling, steaming is
        // abandoned and control restarts from Init.
        if (((remainingTime - EstimateCoolTime(currentTemp, currentTemp)) / (cookProcessData.CookTime_min * 60f))
            > RATIO_WAIT_FOR_COOK_COMPLETE)
        {
          steamTimer.ResetPrediction();
          state = DM_State.Init;
        }
      }
    }
    /// <summary>Sets the target temperature.</summary>
    /// <param name="cookTemp_C">Target temperature in °C.</param>
    public void SetCookingTemperature(int cookTemp_C)
    {
      SetTargetTemperature(cookTemp_C);
    }
    /// <summary>Sets the food kind.</summary>
    /// <returns>The sieve setting of the process data after the change.</returns>
    /// <param name="foodKind">Kind of food.</param>
    public bool SetFoodkind(FoodKind foodKind)
    {
      return cookProcessData.SetFoodkind(foodKind);
    }
    /// <summary>Sets whether a sieve is used.</summary>
    /// <returns>The food kind of the process data after the change.</returns>
    /// <param name="useSieve">True when a sieve is used.</param>
    public FoodKind? SetUseSieve(bool useSieve)
    {
      return cookProcessData.SetUseSieve(useSieve);
    }
    /// <summary>Changes total cooking time if amount of food is changed in procession mode.</summary>
    /// <param name="fillGrade">Filling of the pot.</param>
    public void SetFoodAmount(PotFilling fillGrade)
    {
      cookProcessData.FoodAmount = fillGrade;
      CalculateMisfunctionTolerance();
      SetDefaultGradients();
    }
    /// <summary>Handles user button presses.</summary>
    public void ButtonPressed()
    {
      if (valveEarlyFlag)
      {
        // The message ID 120 is the displayed valve-closed message. Pressing the button then
        // acknowledges the error; otherwise it marks the error for detection.
        if (messageToDisplay.MessageID == (int)UserMessages.ValveEarly)     // valve closed message displayed
        {
          processedErrors |= (int)MisfuncCodes.BitVentEarlyClosed;
          valveEarlyFlag = false;
        }
        else
        {
          detectedErrors |= (int)MisfuncCodes.BitVentEarlyClosed;    // "vent closed to early" code to be detected in misfunction recognition
        }
      }
      infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.NoMessage);
      ClearDisplayedCommand();
      switch (state)
      {
        case DM_State.Ready:
          state = DM_State.Heating;
          // Recording the temperature and time at the moment heating starts anchors the projection
          // in TotCookTime_estimateHeating.
          powerLevelInfo[currentPowerLevel].PointIn = new TemperaturePoint(currentTemp, time); //time when power was reduced for detecting heat up time
          heatingEnterByButton = true;
          break;
        case DM_State.Pause:
          ExitPause();
          break;
        case DM_State.OffTheStove:
          // Button pressed during next cook timespan
          infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Overtemperature);
          break;
        case DM_State.PowerOffEnter:
          if (oldState == DM_State.OffTheStove)
          {
            // Power off to end of cooking process
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SubseqCook);
          }
          break;
      }
    }
    /// <summary>ErrorFeedback from UI.</summary>
    /// <param name="errorID">Error code the user answered.</param>
    /// <param name="userChoice">Whether the error was solved or the cook pauses.</param>
    public void ErrorFeedback(int errorID, ErrorHandling userChoice)
    {
      if (userChoice == ErrorHandling.SOLVED)
      {
        detectedErrors = (int) MisfuncCodes.NoError;
        errToHandle = 0;
        errorProcessingTimeout = (int)time;
        switch (errorID)
        {
          case (int)MisfuncCodes.BitValveWrongly:
            processedErrors |= (int)MisfuncCodes.NoError;
            break;
          case (int)MisfuncCodes.BitPanSmall:
            processedErrors |= (int)MisfuncCodes.NoError;
            break;
          case (int)MisfuncCodes.BitTooHot:
            processedErrors |= (int)MisfuncCodes.NoError;
            break;
          case (int)MisfuncCodes.BitPanStagnation:
            processedErrors |= (int)MisfuncCodes.NoError;
            break;
          case (int)MisfuncCodes.BitPanBigMaybe:
            // A possibly big pan re-anchors the heating projection at the current point and
            // re-estimates heating time.
            powerLevelInfo[currentPowerLevel].PointIn.Time = time;
            powerLevelInfo[currentPowerLevel].PointIn.Temp = currentTemp;
            heatTimeTimer.SetPredictionValue(TotCookTime_estimateHeating());
            processedErrors |= (int)MisfuncCodes.NoError;
            break;
          case (int)MisfuncCodes.BitTurnOffFailed:
            processedErrors |= (int)MisfuncCodes.NoError;
            break;
          case (int)MisfuncCodes.BitDryStart:
            processedErrors |= (int)MisfuncCodes.NoError;
            maxT = currentTemp;
            break;
          case (int)MisfuncCodes.BitDryAfterPause:
            // after pause boiling temp could be exceeded during low power start, but real misfunction occurs after 180s low power control
            processedErrors |= (int)MisfuncCodes.NoError;
            maxT = currentTemp;
            break;
          case (int)MisfuncCodes.BitLidOpen:
            processedErrors |= (int)MisfuncCodes.NoError;
            maxT = currentTemp;
            break;
          case (int)MisfuncCodes.BitMixedFood:
            maxT = currentTemp;
            processedErrors |= (int)MisfuncCodes.NoError;
            maxT = currentTemp;
            break;
          case (int)MisfuncCodes.BitOvertemp:
            processedErrors |= (int)MisfuncCodes.NoError;
            maxT = currentTemp;
            break;
          case (int)MisfuncCodes.BitTooMuch:
            processedErrors |= (int)MisfuncCodes.NoError;
            maxT = currentTemp;
            break;
          case (int)MisfuncCodes.BitVentEarlyClosed:
            processedErrors |= (int)MisfuncCodes.BitVentEarlyClosed;
            break;
          default:
            processedErrors |= (int)MisfuncCodes.NoError;
            break;
        }
        errorProcessingFlag = false;
      }
      else  // apply pause mode
      {
        detectedErrors = (int)MisfuncCodes.NoError;
        errToHandle = 0;
        errorProcessingFlag = false;
        EnterPause();
      }
      // The error handler runs after either choice, so the next pending error is processed at
      // once.
      ErrorHandler();
    }
    /// <summary>Main control loop for BLE version of the controller.Call every defined control period cycle to receive control commands.</summary>
    /// <param name="tempIn">Temperature reading in °C.</param>
    /// <param name="timestamp">Time of the reading in seconds.</param>
    public void ControlLoopSupervision(float tempIn, double timestamp, bool isConnected)
    {
      double lostTime;
      // Samples arriving less than half a sample period after the last executed one are dropped,
      // so a burst of calls cannot advance the control loop faster than its period.
      if ((timestamp - lastExecutionTime) < SAMPLE_TIME / 2) return;
      sampleInterval = timestamp - lastExecutionTime;
      lastExecutionTime = timestamp;
      // lastExecutionTime is updated before the running check, so the first sample after
      // StartControl is measured against the last call received while stopped, not against an old
      // one.
      if (!isRunning) return;
      // Temperatures above 100 C are stretched here, before any state logic, so every later
      // comparison in this loop works on the stretched scale.
      tempIn = ExtrapolateTemperature(tempIn);
      if (state == DM_State.Offline)
      {
        if (isConnected)
        {
          NotifyConnectionMessage(CreateConnectionMessageEventArgs(true));
          GoOnline(tempIn);
          ControlLoop(tempIn, timestamp);
        }
        else
        {
          // offline continues, cooking process timer stopped
          countOfflineSamples++;
          // The plain offline message is shown while the offline duration is still within the
          // advertising window minus the reconnect time; after that the button variant is shown.
          if ((countOfflineSamples * SAMPLE_TIME) < (TIME_BLE_ADVERTISING - TIME_RECONNECT))
          {
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.Offline, PLAY_SOUND, SHOW_BUTTON);
          }
          else
          {
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.OfflineButton, PLAY_SOUND, SHOW_BUTTON);
          }
          NotifyConnectionMessage(CreateConnectionMessageEventArgs(false, 0));
          DisplayNewMessage();
          NotifyState(state);
          // The controller clock keeps advancing while offline so that GoOnline can measure the
          // offline span as time minus timeBeforeOffline.
          time += SAMPLE_TIME;
        }
      }
      else    // normal cooking process
      {
        if (isConnected)
        {
          ControlLoop(tempIn, timestamp);
          countOfflineSamples = 0;
          NotifyConnectionMessage(CreateConnectionMessageEventArgs(true));
          offlineTimer.ResetPrediction();
        }
        else  // offline
        {
          countOfflineSamples++;
          // if offline too long assume unrecoverable error
          // make prediction when max. offline time length would be exceeded be examination of temperature data during online time
          // amount of higher-indication later is limited to the above calculated time
          double predictedTemp = tempIn;
          // Clamped at zero so that an overrun cook time cannot produce a negative offline
          // allowance.
          double elapsedRemaining = Math.Max((cookProcessData.CookTime_min * 60f) - elapsedCookingTime, 0);
          switch (state)
          {
            case DM_State.Heating:
              if (targetTemperature > TEMP_COOK_START)
              {
                if (tempIn < boilLimitLow)
                {
                  predictedTemp = boilLimitLow;
                }
                else
                {
                  if (tempIn > boilLimitHigh && tempIn < (targetTemperature - TEMP_TARGET_TOLERANCE))
                  {
                    predictedTemp = targetTemperature - TEMP_TARGET_TOLERANCE;
                  }
                }
              }
              else
              {
                predictedTemp = targetTemperature - 2 * TEMP_TARGET_TOLERANCE;
              }
              break;
            case DM_State.LowPowerControl:
              if ((currentGrad > 0) && (tempIn < targetTemperature))
              {
                predictedTemp = targetTemperature + TEMP_TARGET_TOLERANCE;
              }
              else
              {
                if (currentGrad < 0)
                {
                  predictedTemp = targetTemperature - 2 * TEMP_TARGET_TOLERANCE + TEMP_TOO_LOW_OFFSET;
                }
              }
              break;
            case DM_State.PowerOffControl:
              if (currentGrad < 0)
              {
                // if cook time will end in smaller time than cooling need to target-threshold then additional cooling is not needed, OK
                if (EstimateCoolTime(currentTemp, (targetTemperature - (2 * TEMP_TARGET_TOLERANCE)) + TEMP_TOO_LOW_OFFSET) > elapsedRemaining)
                {
                  switch (cookProcessData.CoolingBehaviour)
                  {
                    case Cooling.passive:
                      predictedTemp = targetTemperature - (2 * TEMP_TARGET_TOLERANCE);
                      break;
                    case Cooling.slow:
                      predictedTemp = CalcSteamTemp(elapsedRemaining, tempIn, currentGrad);
                      break;
                    default:
                      predictedTemp = 0;
                      break;
                  }
                }
                else
                {
                  // cooking can fit into remaining time, hence high cooling rate is not needed, OK
                  predictedTemp = targetTemperature - (2 * TEMP_TARGET_TOLERANCE) + TEMP_TOO_LOW_OFFSET;
                }
              }
              break;
            case DM_State.SteamingControl:
              if (cookProcessData.CoolingBehaviour == Cooling.passive)
              {
                //predicted temperaute loop entering boilLimitHigh happens quite fast
                predictedTemp = boilLimitHigh;
              }
              break;
          }
          // time to target temperature regarding cooling speed; none when it is reached already,
          // whatever the gradient (a zero one right after reconnecting would give 0 / 0)
          double timeDiff = predictedTemp == tempIn ? 0 : (predictedTemp - tempIn) / currentGrad / FACTOR_OFFLINE_SAFETY;
          // and regarding remaining time of cooking process
          timeDiff = Math.Min(timeDiff, elapsedRemaining / FACTOR_OFFLINE_SAFETY);
          // The tolerated offline time is clamped after the safety division. A zero gradient gives
          // an infinity before the clamps, which Max followed by Min bounds.
          timeDiff = Math.Max(timeDiff, TIME_TOLERATED_OFFLINE_MIN);
          timeDiff = Math.Min(timeDiff, TIME_TOLERATED_OFFLINE_MAX);
          // The first offline sample seeds the timer with the raw prediction; later samples go
          // through NewPrediction so the value changes gradually.
          if (!offlineTimer.IsStarted())
          {
            offlineTimer.SetPredictionValue((int)timeDiff);
            lostTime = offlineTimer.GetPrediction();
          }
          else
          {
            lostTime = offlineTimer.NewPrediction((int)timeDiff);
          }
          // A lost-time figure is only sent while it is at least the time needed to reach the
          // kitchen, rounded to 5 s. Below that, 0 is sent.
          if (lostTime >= TIME_TO_REACH_KITCHEN)
            {
            NotifyConnectionMessage(CreateConnectionMessageEventArgs(false, RoundTo5sec(lostTime)));
          }
          else
          {
            NotifyConnectionMessage(CreateConnectionMessageEventArgs(false, 0));
            // The controller only drops into offline mode when no user-action timer is running, so
            // a pending reduce, turn-off, turn-on or steam prompt is never interrupted.
            if (lostTime <= 0 && !reduceTimer.IsStarted() && !turnOffTimer.IsStarted() && !turnOnTimer.IsStarted() && !steamTimer.IsStarted())
            {
              GoOffline();
            }
          }
        }
      }
    }
    /// <summary>Set signal strength (RSSI value from BLE).Range: Max -41dBm, Min -105dBm.</summary>
    /// <param name="signalStrength">RSSI in dBm.</param>
    public void SignalStrength(float signalStrength)
    {
      if (signalStrength > RSSI_GOOD)
      {
        alertTime = TIME_PRE_ALERT_SHORT;
      }
      else
      {
        if (signalStrength > RSSI_MODERATE)
        {
          alertTime = TIME_PRE_ALERT_MEDIUM;
        }
        else
        {
          alertTime = TIME_PRE_ALERT_LONG;
        }
      }
      // Weaker signals get a longer pre-alert on all four action timers, giving more time for
      // messages to arrive.
      reduceTimer.ChangeDefaultPrediction(alertTime);
      turnOffTimer.ChangeDefaultPrediction(alertTime);
      turnOnTimer.ChangeDefaultPrediction(alertTime);
      steamTimer.ChangeDefaultPrediction(alertTime);
      rssi_value = (int)signalStrength;
    }
    /// <summary>Sets the signal strength to that of a lost connection.</summary>
    public void ConnectionLost()
    {
      SignalStrength(RSSI_DISCONNECTED);
    }
    /// <summary>Control initialisation.</summary>
    public void StartControl()
    {
      if (isRunning) return;
      if (MY_STOVE_KIND != myStoveSettings.Stovekind)
      {
        throw new Exception("Wrong stovekind for this controller");
      }
      if (!isInitialised)
      {
        Init();
      }
      isRunning = true;
      state = DM_State.Init;
      // The target is locked once control starts, so later changes stay within the change window
      // around lockedTargetTemp.
      lockTargetTemperature = true;
    }
    /// <summary>Cleanup should be called when controller object should not be used any more.</summary>
    public void EndControl()
    {
      isRunning = false;
      lockTargetTemperature = false;
      // Clearing this forces Init on the next StartControl.
      isInitialised = false;
    }
  }
}
