/*
 * Resets a DM_Control to its start state before a cooking run. Counters, gradients, temperature
 * points and notification fields get fixed starting values, and the prediction timers, regression
 * objects and parabola fitter are created anew. Later assignments read fields only after calls
 * such as SetDefaultGradients and CalculatePowerLevels have run. Init also reads stove tuning
 * fields that the stove subclass constructors assign, such as GRAD_COOL_PASSIVE_FORECAST, and it
 * dereferences cookProcessData, so both must be in place before it is called.
 */
namespace DM_Control {
  public partial class DM_Control {
    #region constants in base class

    public static readonly double RATIO_GRAD_WAVE_COOL = 1.5;
    public static readonly double RATIO_GRAD_HEAT_FULL_REDUCED = 1.5;
    public static readonly double TEMP_OVS_TOL_PULSED_HEAT = 2.0;
    public static readonly double GRAD_OFFSET_WAVE_FLAT_STEEP = 0.015;
    public static readonly double GRAD_OFFSET_WAVE_FLAT_STEEP_UNKNOWN = 0.06;
    public static readonly double RATIO_GRAD_WAVE_FALL_FLAT = 3.0;
    public static readonly double RATIO_GRAD_WAVE_RISE_FLAT = 2.5;
    public static readonly double TEMP_WAVE_HEIGHT_UPPER_LIMIT = 3.0;
    public static readonly double GRADDERIV_TEMP_RISE_STOP = -0.001;
    public static readonly double GRAD_STUCK_VALVE_TEMP = 0.01;
    public static readonly double TEMP_OFFSET_WAVE_INVERSION = 0.6;
    public static readonly double TEMP_OFFSET_WAVE_INVERSION_CONTINUOUS = 0.3;
    public static readonly double TEMP_RISE_CONTINUOUS = 2.5;

    /// <summary>
    /// In the Gas MisfunctionManager, the coefficient times waveHeight sets how far below the wave
    /// crest the temperature may fall before stagnation counting starts. With a wave height of 0.5,
    /// pulsed heating allows 1.0 degree, continuous 7.5 and unknown 100.
    /// </summary>
    public static readonly double COEFF_TEMP_FALL_PULSED = 2.0;
    public static readonly double COEFF_TEMP_FALL_CONTINUOUS = 15.0;
    public static readonly double COEFF_TEMP_FALL_UNKNOWN = 200.0;

    // Nue const
    public static string VERSION_STRING = "DM_Control_v_0.9.19";

    #endregion

    /// <summary>
    /// Picks which COEFF_TEMP_FALL_* value the Gas wave check uses; Init starts in UnknownHeating,
    /// the mode with the largest fall allowance.
    /// </summary>
    protected enum Wave_HeatingMode {
      ContinuousHeating,
      PulsedHeating,
      UnknownHeating
    }

    protected enum Wave_State {
      FirstRise,
      FirstFall,
      Rise,
      Fall
    }

    #region public API

    public void Init() {
      // Set start values for variables
      time = 0.0;
      lastExecutionTime = -5;
      sampleInterval = 0;
      state = DM_State.Init;
      oldState = DM_State.Init;
      elapsedCookingTime = 0.0;
      notRelevantTime = 0.0;
      needToChangeCnt = 0;
      valveStuckCnt = 0;
      T_start = 0.0f;
      T_pause = 0.0f;
      currentTemp = 0f;
      currentGrad = 0.0;
      localGrad = 0.0;
      ResetErrorCounters();
      // Starting at minus the recovery time makes the test time > dryDetectionTime +
      // TIME_RECOVER_AFTER_DRY in the Gas MisfunctionManager true as soon as time passes 0, so
      // liquid-region stagnation counting is not held back at startup.
      dryDetectionTime = -TIME_RECOVER_AFTER_DRY;
      detectedErrors = 0;
      processedErrors = 0;
      errorProcessingTimeout = 0;
      errorProcessingFlag = false;
      valveEarlyFlag = false;
      T_valveClose = TEMP_VALVE_CL_DEFAULT;
      minGradient = GRAD_MIN_DEFAULT;
      maxT = 0f;
      prevGrad = 0.0;
      prevTemp = 0.0f;
      gradientBeforeOpening = 0.0;
      wasOpened = false;
      isOpening = false;
      gradientBeforeSteaming = GRAD_COOLING_DEFAULT;
      gradBeforeSwitch = 0.0;
      meanHeatingGradient = 0.0;
      meanCoolingGradient = GRAD_COOL_PASSIVE_FORECAST;
      coolGrad = GRAD_COOLING_DEFAULT;
      coolGradEstimation = GRAD_COOLING_DEFAULT;
      localMinTemp = 0.0f;
      oldRemTimeForecast = 0.0;
      steamingForecast = TIME_PRE_ALERT_LONG;
      steamingStartTime = 0;
      // initialise LSE instances
      InitLSEObjects();

      // initialise PredictionManager instances
      reduceTimer = new PredictionManager(SAMPLE_TIME, SAMPLE_TIME, TIME_PRE_ALERT_LONG, false);
      turnOffTimer = new PredictionManager(SAMPLE_TIME, SAMPLE_TIME, TIME_PRE_ALERT_LONG, false);
      turnOnTimer = new PredictionManager(SAMPLE_TIME, SAMPLE_TIME, TIME_PRE_ALERT_LONG, false);
      steamTimer = new PredictionManager(SAMPLE_TIME, SAMPLE_TIME, TIME_PRE_ALERT_LONG, true);
      alertTime = TIME_PRE_ALERT_LONG;
      totCookingTimer = new PredictionManager(2 * SAMPLE_TIME, -SAMPLE_TIME, 10000, false);
      steamTimeTimer = new PredictionManager(2 * SAMPLE_TIME, -SAMPLE_TIME / 2, 1000, false);
      heatTimeTimer = new PredictionManager(10 * SAMPLE_TIME, -2 * SAMPLE_TIME, 1000, false);
      offlineTimer = new PredictionManager(SAMPLE_TIME + 1, SAMPLE_TIME - 2, 300, false);
      beenAtStateLow = false;
      beenAtStateOff = false;
      maxGrad = 0.0;
      valveCloseGrad = GRAD_MIN_DEFAULT;
      // Reads cookProcessData.CoolingBehaviour, so cookProcessData must be non-null here.
      steamForecast = new ParabolaFitter(cookProcessData.CoolingBehaviour, SAMPLE_TIME);
      forceShortRegression = false;
      powerFactor = FACTOR_POWER_FULL;
      footPoint = new TemperaturePoint();
      topPoint = new TemperaturePoint();
      topPoint.Time = 0.0;
      topPoint.Temp = 0.0;
      footPoint.Time = 0.0;
      footPoint.Temp = 0.0;
      percentEstimation = 0;
      percentMaximum = 7200; // 2 h
      // The step is computed first because the percent estimator below is created with its
      // negative.
      percentEstimationStep = CalculatePercentStep();
      percentEstimator = new PredictionManager(0, -percentEstimationStep, 1, true);
      gradientIsAvailable = false;
      heatingEnterByButton = false;
      heatingTemperatureReached = false;
      heatWarningTriggered = false;
      // These calls run before forecastGradient and upperTempLimit are read on the following
      // lines; moving those reads above them would pick up whatever the fields held before.
      CalculateBoilTemperature();
      SetDefaultGradients();
      meanGradForecast = forecastGradient;
      heatOvershootEstimation = EstimateOvershoot(forecastGradient);
      turnOffTemp = upperTempLimit;
      misfToleranceFood = 1.0f;
      CalculatePowerLevels();
      // Sized after CalculatePowerLevels so powerLevels is current. The two highest slots go to
      // off-stove and boost: for example, powerLevels 3 gives length 6, with off-stove at 4 and
      // boost at 5, leaving 0 to 3.
      powerLevelInfo = new PowerLevelInformation[powerLevels + 3];
      for (var i = 0; i < powerLevelInfo.Length; i++) {
        powerLevelInfo[i] = new PowerLevelInformation();
      }
      powerLevelOffStove = powerLevels + 1;
      powerLevelBoost = powerLevels + 2;
      CalculateMisfunctionTolerance();
      countOfflineSamples = 0;
      heatingMode = Wave_HeatingMode.UnknownHeating;
      continuousHeatCnt = 0;
      waveReset();
      // Scales the passive cooling forecast by cooling speed; a CoolingBehaviour matching none of
      // the three cases leaves steamingGradient as it was.
      switch (cookProcessData.CoolingBehaviour) {
        case Cooling.passive:
          steamingGradient = GRAD_COOL_PASSIVE_FORECAST;
          break;
        case Cooling.slow:
          steamingGradient = GRAD_COOL_PASSIVE_FORECAST * RATIO_GRAD_COOL_STEAM;
          break;
        case Cooling.fast:
          steamingGradient = GRAD_COOL_PASSIVE_FORECAST * RATIO_GRAD_COOL_FAST_STEAM;
          break;
      }
      SetTargetTemperature(targetTemperature);
      safeToOpen = false;
      userActionMemory = new sbyte[32];
      userActionIndex = 0;
      // initialise interface variables
      ordinaryMessageNotified = new OrdinaryMessageEventArgs();
      infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.NoMessage);
      messageToDisplay = CreateOrdinaryMessageEventArgs(UserMessages.NoMessage);
      steamTimeNotified = -1;
      totTimeNotified = -1;
      heatTimeNotified = -1;
      cookTimeNotified = -1;
      interactionTimeNotified = -1;
      percentNotified = -1;
      stateNotified = DM_State.Init;
      tempNotified = -1.0f;
      errorNotified = -1;
      // Set last, so if any step above throws, isInitialised keeps its previous value.
      isInitialised = true;
    }

    #endregion
  }
}
