using System;
using System.Linq;
using System.Timers;

namespace DM_Control
{
    public partial class DM_Control
    {
        #region Event handler assignments
        private OrdinaryMessageEventHandler ordinaryMessageHandler;
        private GenericMessageEventHandler genericMessageHandler;
        private ConnectionMessageEventHandler connectionMessageHandler;

        private TimeNotificationEventHandler firstTimeNotificationHandler;
        private TimeNotificationEventHandler secondTimeNotificationHandler;
        private TimeNotificationEventHandler thirdTimeNotificationHandler;
        private TimeNotificationEventHandler fourthTimeNotificationHandler;
        private TimeNotificationEventHandler fifthTimeNotificationHandler;
        private PercentNotificationEventHandler percentNotificationHandler;
        private TemperatureNotificationEventHandler temperatureNotificationHandler;
        private ControlStateNotificationEventHandler controlStateNotificationHandler;

        private ControlStartedEventHandler controlStartedHandler;
        #endregion

        #region Declaration of assumptions, thresholds etc.

        protected int MAX_N_POINTS;                         // max. number of samples used
        protected int NOISE_ACCEPTANCE;                     // max. number of consecutive readings within the tolerance band
        protected int MIN_N_POINTS;                         // min. number of points for fit calculation, in case of "ploppings"
        protected int POINTS_STABLE_GRAD;                   // continuity counter
        protected double GRAD_STILL_FALLING;                // still falling due to restarted local heating
        protected double GRAD_TOO_LOW_HEATING;              // accepted minimum gradient above steam
        protected float TEMP_TOO_LOW_OFFSET;                // limit below (TEMP_TARGET - TEMP_TOL) to enter heating
        protected double GRAD_TOO_HIGH_HEATING;             // max. gradient at end of settling until count
        protected double GRAD_HEATING_FORECAST_SMALL;       // min. gradient to adapt heating forecast (gradient based to counter based)
        protected double GRAD_HEATING_FORECAST_MEDIUM;      // min. gradient to adapt heating forecast (gradient based to counter based)
        protected double GRAD_HEATING_FORECAST_BIG;         // min. gradient to adapt heating forecast (gradient based to counter based)
        protected double GRAD_HEATING_FORECAST;             // min. gradient to adapt heating forecast (gradient based to counter based)
        protected double GRAD_COOL_SLOW_FORECAST;           // upper threshold for prediction correction - cool down
        protected double GRAD_COOL_FAST_FORECAST;           // lower threshold for prediction correction - cool down
        protected float TEMP_FORECAST_PRECISE;              // temperature range for a precise forecast
        protected int PERCENT_PREDICTION_DEFAULT_NO_DATA;   // 30
        protected double COEFF_LOWPASS_OLD_FORECAST;        // 0.8
        protected double COEFF_LOWPASS_NEW_FORECAST;        // 0.2
        protected int TIME_COOLING_DEFAULT;                 // -3600
        protected float TEMP_THRESHOLD_LOW_COOK;            // no progress indicator update below this temperature
        protected float TEMP_THRESHOLD_COLD_START;          // below this temperture detect cold start when starting - set gradients to cold
        protected float TEMP_OVERSHOOT_LOW_COOK_SMALL;      // 9	temperature overshoot - overdrive -1
        protected float TEMP_OVERSHOOT_LOW_COOK_BIG;        // 6.5	temperature overshoot - overdrive -2
        protected float TEMP_OVERSHOOT_LOW_COOK_SIMMER;     // 3	temperature overshoot - overdrive -3

        protected float TEMP_THRESHOLD_START_HEAT;          // to detect heating after start
        protected double GRAD_THRESHOLD_START_HEAT;         // 0.1 to detect heating after start
        protected float TEMP_TOLERANCE_OVERSHOOT_LOW;       // additional 2.5 C below Thigh to return to full power (overshoot)
        protected float TEMP_TOLERANCE_OVERSHOOT;           // additional 5 C above Thigh to return from full power (overshoot)
        protected float FACTOR_POWER_FULL;                  // power factor during full heating - constant factor - not applied in adaptive mode

        protected float TEMP_OFFSET_HOT_START;              // temperature offset (Ts + ...) to recognise hot start after opening lid etc.
        protected double GRAD_THRESHOLD_HOT_START;          // 1 degC/s
        protected double GRAD_THRESHOLD_HOT_CLOSE;          // 0.5 degC/s
        protected double GRAD_DERIV_THRESHOLD_HOT_START;    // -0.01 degC/s/s
        protected double RATIO_GRAD_MAIN_LOCAL_VALVE_CL;    // 2.5

        protected float TEMP_VALVE_CL_DEFAULT;              // default T_VALVE_CL if that value was not received
        protected float TEMP_OFFSET_VALVE_CL_LOW;           // offset below boil temperature (T_boil - offset) for lowest level
        protected float TEMP_OFFSET_VALVE_CL_HIGH;          // offset below boil temperature (T_boil - offset) for highest level
        protected double COEFF_PRESSURE_BOIL_TEMP;          // derived from regression Temperature - Pressure: y = 62.195·x - 86.347
        protected double OFFSET_PRESSURE_BOIL_TEMP;         // derived from regression Temperature - Pressure: y = 62.195·x - 86.347
        protected double GRAD_MIN_DEFAULT;                  //10 to initialise heating prediction

        protected int TIME_PRE_ALERT_LONG;                  //30 predict alerts: cooking
        protected int TIME_PRE_ALERT_MEDIUM;                //20 predict alerts: cooking
        protected int TIME_PRE_ALERT_SHORT;                 //10 predict alerts: cooking

        protected int TIME_COOLING_BIG_MARGIN;              // to update grad_cool when it is the only valid value - filter out only 0 value
        protected int TIME_CAST_TURN_OFF_DIRECTLY;          // turn anyway off immediate if time is greater that this

        protected int TIME_TAO_GRAD_SETTLE;                 // 60 = 5 minutes   Tao of grad settles down at start
        protected int TIME_TAO_COOL_GRAD_SETTLE;            // 35 = 3 minutes   Tao of grad settles down for cooling down
        protected double COEFF_GRAD_SETTLE_RATIO;           // 0.3   part of tao for cooling curve to be ignored
        protected double COEFF_DTEMP_COOL_GRAD;             // 0.005 [C/s/C]    approximate change of grad per C change of temperature
        protected double COEFF_GRAD_HEAT_COOL;              // crossover of initialisation linear fit through [0.8|0.1] and [0|COEFF_GRAD_HEAT_COOL]
        protected double COEFF_GRAD_HEAT_DIRECT_COOL;       // crossover of initialisation linear fit through [0.8|0.1] and [0|COEFF_GRAD_HEAT_COOL]
        protected int TIME_TO_OVERHEAT_DEFAULT;             // 100

        protected double GRAD_COOLING_DEFAULT;              // to predict cooling

        protected double RATIO_GRAD_RISING_OK;              // 0.1
        protected double RATIO_GRAD_INCREASE;               // 1.05 while heating with 100% for certain time -> chance to reduce
        protected int CNT_GRAD_INCREASE_VALVE;              // 4	  amount of consecutive validations - with valve
        protected int CNT_GRAD_INCREASE_NO_VALVE;           // 2	  amount of consecutive validations - without valve

        protected float TEMP_MARGIN_RECOVER;                // 0.7  post overshoot recovery

        protected double GRAD_THRESHOLD_TURN_LOW;
        protected int TIME_OFFSET_LOW_RECOGNITION;

        protected int TIME_COOLING_SMALL_MARGIN;            // to count down listed cooling down values
        protected int CNT_TOO_HIGH_LEVEL;                   // 3	amount of consecutive validations
        protected int CNT_CONTINUOUS_HEAT;                  // 10  amount of validations of continuous heating = 100 times grad without down

        protected double GRAD_RATIO_REDUCE;                 //3		seconds after reduce, check for overshoot to add offset
        protected float TEMP_TOO_HIGH_OFFSET;               //2	factor for Deltemp_shift use (actual change)
        protected int CNT_LEVEL_CHANGE_GRADIENT;            // 3	amount of consecutive restarted gradients after lower level
        protected int CNT_STUCK_VALVE_TEMP;                 // 18	validations stuck at that temperature and turndown predicted

        protected int TIME_TOL_TURN_OFF_EARLY;              // 40	time dependent factor for T tolerance
        protected int TIME_BEFORE_REDUCE_AGAIN;             // 100	100 seconds steady slope at full power to change again
        protected int TIME_BEFORE_INCREASE_AGAIN;           // 100	100 seconds steady slope at steam to change again
        protected int TIME_RETURN_TOLERANCE_BAND;           // 120	120 seconds to return to tolerance band after switch TOLERANCE_BIG

        protected int CNT_COOLING_TOO_FAST;                 // 10	filter out misfires (magic low value)
        protected float TEMP_COOLING_FAST_OFFSET;           // 2

        protected float TEMP_TARGET_TOLERANCE;
        protected float TEMP_COOK_START;		            // 95	to set cooking process data
        protected float FACTOR_TEMP_STRETCH;                // 1.1111 linear derivation y = 1.1111x - 1.1111
        protected float TEMP_MAX_ABSOLUTE;                  // 117	overtemperature safety cooking process limit
        protected float TEMP_TARGET_CHANGE_MAX;             // 20	maximum temperature change to not exceed absolute temperature limits
        protected float TEMP_TARGET_MAX;                    // 120
        protected float TEMP_RANGE_MIN;                     // 20

        protected float TEMP_VALVE_LEAKING;                 // 116	for check of leaking valve when TVALveCL > TSTAAUS - TEMP_Valve_Leaking
        protected float TEMP_MISF_DETECT_THRESHOLD;         //5.0 to detect any misf event
        protected float TEMP_DRY_DETECT_THRESHOLD;          //1.5 to detect dry start

        protected float TEMP_COOK_WEIGHT_ZERO;              // 60	lowest stretching temperature for cooking weighting
        protected float TEMP_LOW_COOK_WEIGHT_ZERO;          // 50	lowest stretching temperature for low cooking weighting
        protected float TEMP_COOK_WEIGHT_FIXED;             // 95	switching threshold for supplementary time yielding
        protected double COEFF_COOK_WEIGHT_LOW;             // 0.5	low cooking weighting factor

        protected float TEMP_STEP_COOK_WEIGHT_DOUBLE;       // 10	cooking weighting factor doubling
        protected int TIME_REMAINING_NOT_INCREASE;          // 300
        protected float FACTOR_NOT_INCREASE_SAFETY;         // 1.3
        protected float FACTOR_EARLY_TURN_OFF;              // 1.5	factor to increase drive down speed towards end of cooking
        protected float RATIO_GRAD_ONSTOVE_OFFSTOVE;        // 2 start cooling directly
        protected float RATIO_GRAD_COOL_STEAM;              // 10	maximal gradient ratio from rising or falling to steam overdrive (DrVMaxTemp)
        protected float RATIO_GRAD_COOL_FAST_STEAM;         // 16	maximal gradient ratio from rising or falling to fast steam overdrive (DrVMaxTemp)
        protected float RATIO_GRAD_STEAM_START;             // 5	maximal gradient of heating ratio from rising or falling to full heat (DrVse->Steps)
        protected float COEFF_COOL_TIME_WHEIGHT_PASSIVE;    // 0.4	passive cooling factor
        protected float COEFF_COOL_TIME_WHEIGHT_STEAM;      // 0.2	steaming factor
        protected float COEFF_WEIGHT_LIN_TO_PARABOLA;       // 0.667 weighting linear over parabola [0;1] (1-y)x^2+y(x-x²/2)
        protected float COEFF_COOLTIME_ESTIM_LIQUID;        // 1.5  food reaction constant
        protected float COEFF_COOLTIME_ESTIM_PASTY;         // 1.2  food reaction constant

        protected double FACTOR_COOL_GRAD_CORRECTION_LIN;   // factor for small pcs (weight up to 1kg)
        protected double FACTOR_COOL_GRAD_CORRECTION_EXP;   // factor for big pcs (>1kg)
        protected double FACTOR_COOL_GRAD_CORRECTION_VOL;   // factor for extreme large amounts (>5kg) like filling one pot completely with water

        protected float RATIO_TIME_FOOD_HOT_SMALL_PCS;      // part of total time spent at food measuring temperature
        protected float RATIO_TIME_FOOD_HOT_BIG_PCS;        // part of total time spent at food measuring temperature
        protected float FACTOR_COOL_SPEED_SMALL_PCS;        // factor for small pcs (weight up to 1kg)
        protected float FACTOR_COOL_SPEED_BIG_PCS;          // factor for big pcs (>1kg)

        protected float TEMP_STEAM_START_ERROR;
        protected float TEMP_FALL_OPENING;                  // 20	to detect lid opening
        protected float TEMP_FALL_MAYBE_OPENING;            // 3	minimal temperature drop only
        protected float TEMP_FALL_STEAMING;                 // 0.7	steaming condition
        protected float TEMP_FALL_SURE_STEAMING;            // 3	if +> TEMP_FALL_MAYBE_OPENING < TEMP_FALL_SURE_STEAMING it's steaming
        protected float TEMP_FALL_STEAM_START;              // 5	steam threshold for temperature history
        protected float TEMP_FALL_COOL_START;               // 3	cooling start threshold


        protected float FACTOR_MISF_LOW_POWER;              // 0.3	startup condition
        protected float FACTOR_MISF_WARM_START;             // 0.3	startup condition
        protected float FACTOR_MISF_FROZEN_FOOD;            // 0.5	startup condition

        protected float TEMP_THRESHOLD_DRY_START_DETECTION_END;   // 75	startup condition
        protected double VAR_THRESHOLD_DRY_START;                   // 0.0025	startup condition - variance


        protected int MISF_DRY_START_ACCEPTANCE;            // 30 consecutive dry detections to recognise start

        protected double GRAD_MISF_NO_GROWTH;               // 0.02 small growth (ignoring liquid water) - backup criterion
        protected double GRAD_MISF_UNCERTAIN_GROWTH;        // 0.03 growing within 3 seconds - backup criterion
        protected double GRAD_MISF_NOISY;                   // 0.05 false growing criterion - backup criterion
        protected double VAR_MISF_NOISY;                    // 10 noisy data soon after dry start - backup criterion

        protected double RATIO_GRAD_DRY_STITCHING;	        // 7
        protected int MISF_HEAT_ACCEPTANCE;                 // 18		max. amount of consecutive heating events to accept restart even with data <10

        protected int MISF_STAGNATION_ACCEPTANCE_LOW;       // 5
        protected int MISF_STAGNATION_ACCEPTANCE_VALVE;     // 8
        protected int MISF_STAGNATION_ACCEPTANCE_HIGH;      // 5
        protected int MISF_STAGNATION_ACCEPTANCE_SIMMER;    // 5
        protected int MISF_STAGNATION_ACCEPTANCE_VALVE_SIMMER; // 14

        protected int MISF_LID_OPEN_ACCEPTANCE;             // 3 thigh can't be reached

        protected int TIME_RECOVER_AFTER_DRY;               // 50	startup condition
        protected int ERROR_PROCESSING_TIMEOUT_THRESHOLD;   // 30

        protected double COEFF_GRAD_MISF_TOLERANCE;         // 0.8 multiplying GRAD_OPENING to define method validity during stagnation misfires

        protected float TEMP_OFFSET_VALVE_CLOSE_WARN;       // 12 pre-alert valve close
        protected float TEMP_OFFSET_BACK_TO_STOVE;          // 0 offset Texit + offset to leave offline phase

        protected int TIME_RECONNECT;                       // 10 time to reconnect during cooking
        protected int TIME_BLE_ADVERTISING;                 // 240 time-out for trial to scanning and connecting

        protected double COEFF_BASIS_TEMP_TRANSFORMATION;    // 1.5 basis temperature transformation factor

        protected sbyte ACTION_USER_DECREASE;                // user action dec
        protected sbyte ACTION_USER_INCREASE;                // user action inc
        protected sbyte ACTION_USER_OFF;                     // user action off
        protected sbyte ACTION_USER_ON;                      // user action on

        #endregion

        #region Control internal variables

        protected float TEMP_MARGIN_REDUCE_DEFAULT;         // 2 start turn down temp - when time is undefined, use fixed

        // variance calculation
        protected double VARIANCE_RATIO;                    // 1.1

        // temperature based counter
        protected int TIME_TURN_DOWN_TEMP_FALL;             // 30 corridor for temp_down counter for grad misfires
        protected int TIME_TURN_ON_TEMP_RISE;               // 90 corridor for temp_rise counter for grad misfires
        protected int TIME_STEAM_TEMP_FALL;                 // 30 corridor for temp_const counter for grad misfires
        protected int TIME_COOL_TEMP_FALL;                  // 60 corridor for temp_const counter for grad misfires

        protected double COEFF_GRAD_TEMP_OVERSHOOT_S_PCS;    // 20	overshoot time overhead over grad weight
        protected double COEFF_GRAD_TEMP_OVERSHOOT_B_PCS;    // 10	overshoot time overhead over grad weight


        // only initial values
        protected float TEMP_OVERSHOOT_MAX;                 // 4 max limit for estimation of overshoot
        protected float TEMP_OVERSHOOT_MIN;                 // 1 min limit for estimation of overshoot

        // de-steaming detection parameters for post cooking forecast
        protected double GRAD_DESTEAMING_OVER;              // 0.005 forecast for unknown power - desc.
        protected double GRAD_DESTEAMING_OK;                // 0.01 settled down

        protected double RATIO_WAIT_FOR_COOK_COMPLETE;      // 0.02	ratio of peak weighting for time yield breakdown

        protected float FACTOR_COOK_WEIGHT_NO_WAIT;         // 0.25	ratio of progress when time yield below 1%

        protected float TEMP_TOL_PRESSURELESS;              // 2	tolerance for boiling temperature calculation

        protected double GRAD_COOL_PASSIVE_MIN;             // -0.005	check of self cooling
        protected double GRAD_COOL_PASSIVE_FORECAST;        // -0.03
        protected double COEFF_COOL_GRAD_BIG_PCS;           // 0.85
        protected double RATIO_MASS_GRAD;                   // 15	ratio grad on time scale

        protected int CNT_TOO_LOW_LEVEL;                    // 10	rise time assessment for power

        protected double GRAD_DERIV_TEMPERATURE_REGAINING;  // 0.0015

        protected int TIME_IGNORE_COOLING_FAST;             // 45

        protected float FACTOR_POWER_REDUCED;               // 0.7
        protected int CNT_LEVEL_CHANGE_RESTART;             // -6
        protected float FACTOR_OFFLINE_SAFETY;              // 1.4
        protected int TIME_TOLERATED_OFFLINE_MIN;           // 20
        protected int TIME_TOLERATED_OFFLINE_MAX;           // 220
        protected int TIME_TO_REACH_KITCHEN;                // 15
        #endregion

        #region Enums and accompanying constants

        // signal strength thresholds
        protected int RSSI_GOOD;                            // -60
        protected int RSSI_MODERATE;                        // -75
        protected int RSSI_DISCONNECTED;                    // -200
        #endregion

        //---------------------------- power levels, cooling speed, temperature range ------------------------
        // cooling speeds for adaptive behaviour
        protected double GRAD_COOLING_FAST;                 // extreme cooling down rate - fast and slow steam
        protected double GRAD_COOLING_MED;                  // medium cooling down rate - normal steam
        protected double GRAD_COOLING_X_SLOW;               // extremely slow cooling down rate - minimum steam

        // power factors of kitchen unit for adaptive behaviour
        protected float
            FACTOR_POWER_LOW,                               // extreme power factor for lowest power level - stretching factor for predictions (game changer)
            FACTOR_POWER_MED,                               // power factor for medium power - use as substitute for 100% power
            FACTOR_POWER_STEP,                              // essentially stretching factor for predictions with remaining time
            FACTOR_BOOST;                                   // increase of base cooling gradient by FACTOR_BOOST when boost function is enabled
        //-----------------------------------------------------------------------------------------------

        //---------------------------- Temperature range defaults ------------------------
        // command parameters for heating
        protected float
            TEMP_TARGET_MIN,                                // lower limit for completly recipe/cooking process dependent temperatures
            TEMP_TOLERANCE_LOWTEMP;                         // tolerance when below 100 C
        protected double
            RATIO_GRAD_COOL_ON_OFF_STOVE;                   // factor of grad for any switch offline
        protected float
            TEMP_OVS_CORRECTION_VALVE_EARLY;                // offset of overshoot for early valve - metal valve not opening but still hot
        //-----------------------------------------------------------------------------------------------

        //------------------------ radiation intervention ------------------
        // MAGIC values - unchangeable
        // constants for energy equation when intervening
        protected readonly float STEFAN_BOLTZMANN_CONST = (float)5.67e-8;
        protected readonly float ALPHA_CONVECTION = (float)7.5;
        protected readonly float EPSILON_RADIATION = (float)0.22;
        //------------------------------------------------------------------

        // defaults (will be overwritten)
        protected float MASS_STOVE = (float)0.5;
        protected float TEMP_STOVE = (float)100;
        protected float TEMP_AMBIENT = 21;
        protected readonly float SPECIFIC_HEAT_CAPACITY_WATER = (float)4.18;
        protected readonly float SPECIFIC_HEAT_CAPACITY_IRON = (float)0.5;

        // intervention states for main heat condition
        protected bool SHOW_BUTTON = true;
        protected bool HIDE_BUTTON = false;
        protected bool PLAY_SOUND = true;
        protected bool NO_SOUND = false;

        //----------------------- big/small pcs definition  initialisation ---------------------
        protected float
            FOOD_LIQUID_AMOUNT_BIG,                         // 3.5 kg            defined by pot size
            FOOD_SMALL_AMOUNT_BIG,                          // 2.5 kg
            FOOD_SMALL_AMOUNT_SMALL,                        // 0.5 kg
            FOOD_BIG_AMOUNT_NEUTRAL,                        // 1.5 kg            only critical for big pots (3l - 5l)
            FOOD_BIG_VOLFACTOR_NEUTRAL,                     // 0.5               default: assume 50% filling level
            FOOD_BIG_TIME_NEUTRAL,                          // 15 minutes                 
            FOOD_AMOUNT_USE_BOOST;                          // 2.5 kg            default: assume small pcs when displaying recipes

        //--------------------- Declaration of member variables ------------------------
        // Constants and pot management
        protected string appVersion = "";
        // Identifying stove type
        public StoveKind MY_STOVE_KIND;
        // Sampling intervals
        public int SAMPLE_TIME;
        protected double lastExecutionTime;                 // in ms
        protected double sampleInterval;                    // in s: the interval between measurements

        //Window for measurements
        protected LeastSquareEstimator LSE_Temperature;
        protected LeastSquareEstimator LSE_LocalGrad;
        protected LeastSquareEstimator LSE_Gradient;
        //declare wave variables
        //start_point of (potential) wave
        protected TemperaturePoint through1;
        //median point of (potential) wave
        protected TemperaturePoint through2;
        //the highest temperature point of the plateau
        protected TemperaturePoint crest;
        protected TemperaturePoint possibleCrestPoint;
        //variables describing a wave detected
        protected double waveHeight = 0;
        protected double waveTempGain = 0;
        protected double waveCoolGrad = 0;
        protected double waveMinGrad = 0;
        protected double waveMaxGrad = 0;
        protected double waveStepwiseRefGrad = 0;
        protected int waveLength = 0;
        protected int waveRiseTime = 0;
        protected int waveFallTime = 0;
        protected int waveCnt = 0;
        protected int continuousHeatCnt = 0;

        //state of the wave detection
        protected Wave_State waveState;
        protected Wave_HeatingMode heatingMode;
        //state of wave detection completed
        protected bool waveDetectionCompleted = false;

        // limiting temperature range of temperature commands
        protected float upperTempLimit,                     // absolute cooking process limit (usually 117 deg at higher level)
                              lowerTempLimit;                   // min. temperature for low foot finger (upper limit of recipe temperatures)

        // object for cooking parameter output
        protected CookProcessData cookProcessData;
        protected Cooling coolingBehaviourUserSelection;
        protected OrdinaryMessageEventArgs infoMessage;
        protected OrdinaryMessageEventArgs messageToDisplay;
        protected bool isRunning = false;                   // determines whether timer pulse function executes
        protected bool isInitialised = false;               // determines whether the send function has been called from the app
        protected float targetTemperature = 100;
        protected Boolean lockTargetTemperature = false;    // Auto heat control in wired communication
        protected int rssi_value = 0;                       // signal strength at last telegram
        protected StoveSettings myStoveSettings = new StoveSettings();

        // variables for signal processing
        protected float currentTemp = 0,                    // last temperature measurement at kth index in round buffer i.e. i-1
                              prevTemp;                         // in case of misfires
        protected double time = 0;                          // current elapsed time, calculated continuously as result of startTime - currentTime
        protected double notRelevantTime = 0,               // misf-handling
                               elapsedCookingTime = 0,             // elapsed time since a given start time
                               currentGrad = 0,                    // last estimation
                               coolGrad = -10,                      // estimation based on actual average - equilibrium temp: cold potential, more realistic when hot
                               localGrad;                         // local gradient estimation for adjacent peaks
        protected int turnDownTime,                         // remaining time for switching down
                              requestTime,                        // remaining time for value request
                              needToChangeCnt = 0,                // time counter for current level lasting long enough
                              valveStuckCnt,                      // time counter for steam exit period from temp drop to any warm up start
                              levelChangeDetectionCnt,
                              gradientReducingCnt,                // reduced heating power - no steaming
                              needToTurnOffCnt,                   // temperature based time estimation
        // misfire counters
                               percentEstimationStep = 3;          // acceptance counter to join pulsed progress progressions for more robustness
        protected float misfHeatCount = 0,                  // counter to force confusing measurements
                               misfStagnationCount = 0,            // acceptance counter to force confusing measurements
                               misfLidOpenCount = 0,               // acceptance counter to force confusing measurements
                               misfDryStartCount = 0,              // acceptance counter to force confusing measurements
                               misfToleranceFood;                  // acceptance counter for food sensor recognition even with lid open (steam)
        protected int dryDetectionTime = 0,                 // startup measurement accumulation phase
                              detectedErrors = 0,                 // flag to state any such event
                              processedErrors = 0,                // to remember the current state when force cooling is interrupted by stress error
                              errToHandle,                        // variable to handle errors sequentially - one error stored per frame exchange
                              errorProcessingTimeout = 0;         // timeout within processing stress situation shall be forced
        protected bool errorProcessingFlag = false,           // activates routine to handle stress situations
                              valveEarlyFlag = false,             // valve span possibly exceeded due to too high absolute temperature
        // measurement variables
                              wasOpened = false,                  // to determine whether the lid was opened at all
                              isOpening = false;
        protected float T_start,                            // temperature at start of cooking process
                              T_pause,                            // temperature to remember at current time
                              T_valveClose,                       // temperature at current time to remember when valve opens
                              maxT,                               // memory for maximum temperature during cooking phase
                              tempBeforeSteaming,
                              tempBeforeOpening;                  // to check whether recovery is possible
        protected double minGradient,                       // to put forecast on the safe side when in cooling phase only
                               gradBeforeSwitch,                   // adaptive response on user commands: memory of gradient before switch
                               gradientBeforeSteaming,             // adaptive response on user commands: memory of gradient before switch
                               steamingGradient,                   // adaptive response on user commands: memory of gradient before switch
                               gradientBeforeOpening,
                               meanHeatingGradient,                // parameter for offset factor when exceeding the required temperature range
                               meanCoolingGradient,
                               prevGrad,
                               coolGradEstimation,                 // cooling gradient prediction from immediately preceding value
                               emptyPotSpace;                      // margin to overheat temperature and condition dependent switch off temp
        protected PowerLevelInformation[] powerLevelInfo;
        protected int powerLevelOffStove,                   // detected stove off level
                              powerLevelBoost;                    // value to check whether power levels can be boosted
        protected float localMinTemp;                       // to detect valve stuck
        protected double oldRemTimeForecast,                // memory of forecast for continuity check
                               meanGradForecast,                   // calculated mean gradient for forecast
                               steamingForecast;                   // adaptive response on user commands: memory of gradient before switch
        protected int steamingStartTime;                    // adaptive response on user commands: memory of gradient before switch
        protected PredictionManager reduceTimer,                    // object to manage temperature prediction timing
                                     turnOffTimer;                       // object to manage temperature prediction timing
        protected PredictionManager turnOnTimer,                    // object to manage temperature prediction timing
                                     steamTimer;                         // temperature drop prediction timing
        protected int alertTime = 0,                        // time value to update time display
        // state variables
                              timeBeforeOffline;                  // memory to calc offline timing
        protected PredictionManager totCookingTimer,
                                     heatTimeTimer,
                                     steamTimeTimer,
                                     offlineTimer;                       // estimation of total steaming time until stove "goes cold"
        protected bool beenAtStateLow = false,
                              beenAtStateOff = false;
        //--------------object decalration---------------
        protected double maxGrad;
        protected double valveCloseGrad;
        protected ParabolaFitter steamForecast;
        protected Boolean forceShortRegression = false;
        protected double coolGradCorrFactor = 1;                     // factor for cool grad figure due to food weight
        protected double coolSpeedfactor = 1;                        // factor for temperature drop due to food weight
        protected double powerFactor;                                // changes between power settings (doubling etc.)
        protected TemperaturePoint footPoint;                        // [temp, grad] start of last heating
        protected TemperaturePoint topPoint;                         // [maxT, grad] end of heating - potential point of turn-down
        protected double mainRampGrad;                               // initial response of pan temperature on power level change - decide on early or late turn down
        protected int percentEstimation;                             // current percent estimation value to display
        protected int percentMaximum;                                // max. estimation (dependent on mode - combined or individual)
        protected PredictionManager percentEstimator;                // class object to manage calculation
        protected Boolean gradientIsAvailable = false;               // cross-validation of heating tendency
        protected Boolean heatingEnterByButton = false;              // to test T_start for low power conditions
        protected Boolean heatingTemperatureReached = false;         // to test average temperature by T threshold (high overshoot)
        protected float linTempLocked;                               // freeze of linear approximation or any temperature measurement as substitute
        protected float heatOvershootEstimation;                     // temperature overshoot
        protected float turnOffTemp;                                 // Temp. to switch immediately off

        //heightabove sea level measured
        protected int heightAboveSeaLevel_m;
        //measured air-pressure
        protected int airPressure_mbar;
        protected Boolean heatWarningTriggered = false;              // to warn user before switch off command for cooking

        // relieve boiling temperature estimation
        protected int heightOnSeaLevel = 0;
        protected float boilTemp,                                    // boiling temperature estimation
                              boilLimitLow,                                // for steam estimation
                              boilLimitHigh;                               // for steam estimation

        //--------------------------- speed towards targetTemperature ---------------------------
        protected double forecastGradient = 0;                       // towards actual targetTemperature
        protected int powerLevels;
        protected int powerLevelReduced,                             // for boosted power scaling
                              powerLevelMed,                               // for boosted power scaling
                              powerLevelLow;                               // for recipes
        protected int powerLevelStep;                                // for recipes
        protected int currentPowerLevel;                             // derived from power level control
        protected int counterStillRising = 0;                        // cross-validation of temperature transition between heating steps

        protected DM_State stateBeforeOffline;
        protected float tempBeforeOffline;
        protected int countOfflineSamples = 0;
        protected OrdinaryMessageEventArgs messageBeforeOffline;
        protected double cookWeightFixed,                            // factor for time yield based on last 10 percentages
                              cookWeightFixedLow;                          // factor for time yield based on last 10 percentages
        protected Boolean safeToOpen = false;                        // check for safe opening
        protected sbyte[] userActionMemory;
        protected int userActionIndex = 0;
        protected double lockedTargetTemp = 0;
        protected int steamTimeNotified = 0;
        protected int totTimeNotified = 0;
        protected int heatTimeNotified = 0;
        protected int cookTimeNotified = 0;
        protected int interactionTimeNotified = 0;
        protected int percentNotified = 0;
        protected int errorNotified = 0;
        protected OrdinaryMessageEventArgs ordinaryMessageNotified = null;
        protected GenericMessageEventArgs connectionMessageNotified = null;
        protected DM_State stateNotified;
        protected float tempNotified;
        protected DM_State state = DM_State.Init,
                      stateBeforePause = DM_State.Heating,           // pause handling for interruptions
                      oldState = DM_State.Init;

        protected PotAttributes potAttributes;
        protected double food_mass,                                  // in kg
                              heatCapacityFood,                            // storage capacity
                              absorbedHeatFood = 0,                        // absorbed heat throughout heating phase
                              remainingHeatFood,                           // remaining Q_media
                              absorptionRate;                              // adjustable normal heat dissipation inwards
        protected short cyclesAtEnd = 0;

        /// <summary>
        /// Every threshold and default is set here, not in the field declarations, so a subclass or
        /// later loading step can overwrite the whole set before control starts; changing a value
        /// here changes behaviour for every stove kind that does not override it.
        /// </summary>
        public DM_Control()
        {
            // stove and sampling
            MY_STOVE_KIND = StoveKind.No_Kind;
            // Sampling interval used by the control loop; time-based thresholds elsewhere, such as
            // the 60 in TIME_TAO_GRAD_SETTLE noted as 5 minutes, assume this 5 so that one count
            // equals 5 seconds.
            SAMPLE_TIME = 5;

            // assumptions and thresholds
            MAX_N_POINTS = 20;
            NOISE_ACCEPTANCE = 3;
            // Must stay below MAX_N_POINTS; a fit over fewer than 4 points is too unstable to
            // trust a gradient from it.
            MIN_N_POINTS = 4;
            POINTS_STABLE_GRAD = 8;
            // Negative on purpose: a gradient still below -0.05 degC/s counts as falling even
            // after local heating has restarted.
            GRAD_STILL_FALLING = -0.05;
            GRAD_TOO_LOW_HEATING = 0.005;
            // Offset in degrees, not a gradient; heating is entered once temperature drops below
            // target minus tolerance minus this 2.5, e.g. 100 - 5 - 2.5 = 92.5.
            TEMP_TOO_LOW_OFFSET = (float)2.5;
            GRAD_TOO_HIGH_HEATING = 0.1;
            // Three forecast gradient levels kept in descending order small > medium > big (0.2,
            // 0.15, 0.11); GRAD_HEATING_FORECAST starts equal to the medium value.
            GRAD_HEATING_FORECAST_SMALL = 0.2;
            GRAD_HEATING_FORECAST_MEDIUM = 0.15;
            GRAD_HEATING_FORECAST_BIG = 0.11;
            GRAD_HEATING_FORECAST = 0.15;
            // Both cooling thresholds are negative; slow (-0.15) must stay above fast (-0.5) for
            // the correction band between them to be non-empty.
            GRAD_COOL_SLOW_FORECAST = -0.15;
            GRAD_COOL_FAST_FORECAST = -0.5;
            TEMP_FORECAST_PRECISE = 20;
            PERCENT_PREDICTION_DEFAULT_NO_DATA = 30;
            // Low-pass weights for the forecast; the old and new coefficients must add up to 1
            // (0.8 + 0.2), otherwise the filtered forecast drifts up or down on its own, e.g.
            // 0.8·600 + 0.2·500 = 580.
            COEFF_LOWPASS_OLD_FORECAST = 0.8;
            COEFF_LOWPASS_NEW_FORECAST = 0.2;
            // Negative time in seconds used as the cooling default, one hour below zero.
            TIME_COOLING_DEFAULT = -3600;
            TEMP_THRESHOLD_LOW_COOK = 90;
            TEMP_THRESHOLD_COLD_START = 35;
            // Overshoot limits step down from 9 to 6.5 to 3, each paired with a deeper overdrive
            // of -1, -2, -3; keep this descending order.
            TEMP_OVERSHOOT_LOW_COOK_SMALL = 9;
            TEMP_OVERSHOOT_LOW_COOK_BIG = (float)6.5;
            TEMP_OVERSHOOT_LOW_COOK_SIMMER = 3;

            TEMP_THRESHOLD_START_HEAT = 5;
            GRAD_THRESHOLD_START_HEAT = 0.1;
            // Hysteresis around Thigh: return to full power 2.5 below it and leave full power 5
            // above it, so the band is 7.5 wide and the level does not toggle on every sample.
            TEMP_TOLERANCE_OVERSHOOT_LOW = (float)2.5;
            TEMP_TOLERANCE_OVERSHOOT = 5;
            FACTOR_POWER_FULL = 1;

            // A hot start is recognised above the start temperature plus 15, together with a
            // gradient of at least 1 degC/s and a gradient derivative below -0.01.
            TEMP_OFFSET_HOT_START = 15;
            GRAD_THRESHOLD_HOT_START = 1;
            // Half of GRAD_THRESHOLD_HOT_START; it must stay below that value.
            GRAD_THRESHOLD_HOT_CLOSE = 0.5;
            GRAD_DERIV_THRESHOLD_HOT_START = -0.01;
            RATIO_GRAD_MAIN_LOCAL_VALVE_CL = 2.5;

            // Used only when no valve close temperature was received.
            TEMP_VALVE_CL_DEFAULT = 50;
            // Offsets below the boiling temperature; the low level at T_boil - 6 lies below the
            // high level at T_boil - 3, so LOW must stay larger than HIGH.
            TEMP_OFFSET_VALVE_CL_LOW = 6;
            TEMP_OFFSET_VALVE_CL_HIGH = 3;
            // Linear regression of boiling temperature over log10 of the pressure in mbar, y =
            // 62.195·x - 86.347; at 1013.25 mbar this gives about 100.6. Only the pair together
            // is meaningful, so change both or neither.
            COEFF_PRESSURE_BOIL_TEMP = 62.195;
            OFFSET_PRESSURE_BOIL_TEMP = -86.347;
            // Deliberately large initial minimum gradient so the first heating prediction is
            // replaced by real measurements.
            GRAD_MIN_DEFAULT = 10;

            // Pre-alert times in descending order long > medium > short (30, 20, 10).
            TIME_PRE_ALERT_LONG = 30;
            TIME_PRE_ALERT_MEDIUM = 20;
            TIME_PRE_ALERT_SHORT = 10;

            TIME_COOLING_BIG_MARGIN = 30;
            // Above 420 s the turn-off is requested immediately instead of being predicted.
            TIME_CAST_TURN_OFF_DIRECTLY = 420;

            // Settling time constants in samples: 60 × 5 s = 5 minutes at start and 35 × 5 s ≈ 3
            // minutes when cooling; they depend on SAMPLE_TIME staying 5.
            TIME_TAO_GRAD_SETTLE = 60;
            TIME_TAO_COOL_GRAD_SETTLE = 35;
            // Fraction of the cooling time constant ignored at the start of the cooling curve,
            // e.g. 0.3 × 35 ≈ 10 samples.
            COEFF_GRAD_SETTLE_RATIO = 0.3;
            COEFF_DTEMP_COOL_GRAD = 0.005;
            // Intercepts of the initialising linear fit through [0.8|0.1]; both are negative, with
            // the direct cool value steeper.
            COEFF_GRAD_HEAT_COOL = -0.3;
            COEFF_GRAD_HEAT_DIRECT_COOL = -1.1;
            TIME_TO_OVERHEAT_DEFAULT = 100;

            // Same magnitude as the initial coolGrad of -10; an unrealistically steep default that
            // measurements are expected to replace.
            GRAD_COOLING_DEFAULT = -10;

            RATIO_GRAD_RISING_OK = 0.1;
            // Gradient must exceed the previous one by 5 % to count as increasing; the valve case
            // needs 4 confirmations against 2 without valve.
            RATIO_GRAD_INCREASE = 1.05;
            CNT_GRAD_INCREASE_VALVE = 4;
            CNT_GRAD_INCREASE_NO_VALVE = 2;

            TEMP_MARGIN_RECOVER = (float)0.7;

            GRAD_THRESHOLD_TURN_LOW = 0.005;
            TIME_OFFSET_LOW_RECOGNITION = 60;

            TIME_COOLING_SMALL_MARGIN = 10;
            CNT_TOO_HIGH_LEVEL = 3;
            CNT_CONTINUOUS_HEAT = 10;

            // Value set to 3, though the declaration notes seconds.
            GRAD_RATIO_REDUCE = 3;
            TEMP_TOO_HIGH_OFFSET = 2;
            CNT_LEVEL_CHANGE_GRADIENT = 3;
            // 18 samples × 5 s = 90 s stuck at one temperature.
            CNT_STUCK_VALVE_TEMP = 18;

            TIME_TOL_TURN_OFF_EARLY = 40;
            // Both wait 100 s of steady slope before another change in the same direction.
            TIME_BEFORE_REDUCE_AGAIN = 100;
            TIME_BEFORE_INCREASE_AGAIN = 100;
            TIME_RETURN_TOLERANCE_BAND = 120;

            CNT_COOLING_TOO_FAST = 10;
            TEMP_COOLING_FAST_OFFSET = 2;

            // 5 degC band around the target; below 100 degC the wider TEMP_TOLERANCE_LOWTEMP of
            // 7.5 is declared.
            TEMP_TARGET_TOLERANCE = 5;
            TEMP_COOK_START = 95;
            // Linear stretch y = 1.1111x - 1.1111, so x = 1 maps to 0 and x = 10 maps to 10.
            FACTOR_TEMP_STRETCH = (float)1.1111;
            // Temperatures must stay ordered TEMP_TARGET_MIN (50) < TEMP_MAX_ABSOLUTE (117) <
            // TEMP_TARGET_MAX (120); a target change is capped at 20 degC.
            TEMP_MAX_ABSOLUTE = 117;
            TEMP_TARGET_CHANGE_MAX = 20;
            TEMP_TARGET_MAX = 120;
            TEMP_RANGE_MIN = 20;

            // Valve leak check applies when the valve close temperature exceeds the shown upper
            // limit minus this 116.
            TEMP_VALVE_LEAKING = 116;
            // Temperature jump of 5 degC triggers misfire detection, while a spread of 1.5
            // triggers dry start detection, so the dry threshold must stay lower.
            TEMP_MISF_DETECT_THRESHOLD = 5;
            TEMP_DRY_DETECT_THRESHOLD = (float)1.5;

            // Cooking weight stretches from zero at 60 degC, and from zero at 50 degC for low
            // cooking, up to the fixed weighting at 95 degC.
            TEMP_COOK_WEIGHT_ZERO = 60;
            TEMP_LOW_COOK_WEIGHT_ZERO = 50;
            TEMP_COOK_WEIGHT_FIXED = 95;
            COEFF_COOK_WEIGHT_LOW = 0.5;

            // Weighting doubles for every 10 degC step, so 20 degC above a reference gives a
            // factor of 4.
            TEMP_STEP_COOK_WEIGHT_DOUBLE = 10;
            // Within the last 300 s the remaining time is not allowed to increase, subject to the
            // 1.3 safety factor.
            TIME_REMAINING_NOT_INCREASE = 300;
            FACTOR_NOT_INCREASE_SAFETY = (float)1.3;
            FACTOR_EARLY_TURN_OFF = (float)1.5;
            RATIO_GRAD_ONSTOVE_OFFSTOVE = 2;
            RATIO_GRAD_COOL_STEAM = 10;
            RATIO_GRAD_COOL_FAST_STEAM = 16;
            RATIO_GRAD_STEAM_START = 5;
            COEFF_COOL_TIME_WHEIGHT_PASSIVE = (float)0.4;
            COEFF_COOL_TIME_WHEIGHT_STEAM = (float)0.2;
            // Weight y in (1-y)x² + y(x - x²/2), held within [0;1]; 0.667 favours the linear part.
            COEFF_WEIGHT_LIN_TO_PARABOLA = (float)0.667;
            COEFF_COOLTIME_ESTIM_LIQUID = (float)1.5;
            COEFF_COOLTIME_ESTIM_PASTY = (float)1.2;

            // The exponential factor is -1; the linear factor of 0.0408 applies to pieces up to 1
            // kg and the volume factor to amounts over 5 kg.
            FACTOR_COOL_GRAD_CORRECTION_LIN = 0.0408;
            FACTOR_COOL_GRAD_CORRECTION_EXP = -1;
            FACTOR_COOL_GRAD_CORRECTION_VOL = 0.7;

            // Share of total time spent at food temperature: 85 % for small pieces and 95 % for
            // big ones.
            RATIO_TIME_FOOD_HOT_SMALL_PCS = (float)0.85;
            RATIO_TIME_FOOD_HOT_BIG_PCS = (float)0.95;
            FACTOR_COOL_SPEED_SMALL_PCS = 3;
            FACTOR_COOL_SPEED_BIG_PCS = 4;

            // Error value kept far above any real temperature so it can never be mistaken for a
            // measurement.
            TEMP_STEAM_START_ERROR = 10000;
            // Falls ordered steaming 0.7 < maybe opening 3 < opening 20; a drop between 3 and the
            // sure steaming value still counts as steaming.
            TEMP_FALL_OPENING = 20;
            TEMP_FALL_MAYBE_OPENING = 3;
            TEMP_FALL_STEAMING = (float)0.7;
            TEMP_FALL_SURE_STEAMING = 3;
            TEMP_FALL_STEAM_START = 5;
            TEMP_FALL_COOL_START = 3;

            FACTOR_MISF_LOW_POWER = (float)0.3;
            FACTOR_MISF_WARM_START = (float)0.3;
            FACTOR_MISF_FROZEN_FOOD = (float)0.5;

            // Dry start detection ends at 75 degC and also needs a variance below 0.0025 for 30
            // consecutive samples.
            TEMP_THRESHOLD_DRY_START_DETECTION_END = 75;
            VAR_THRESHOLD_DRY_START = 0.0025;

            MISF_DRY_START_ACCEPTANCE = 30;

            // Backup criteria in ascending order: no growth 0.02 < uncertain growth 0.03 < noisy
            // 0.05.
            GRAD_MISF_NO_GROWTH = 0.02;
            GRAD_MISF_UNCERTAIN_GROWTH = 0.03;
            GRAD_MISF_NOISY = 0.05;
            VAR_MISF_NOISY = 10;

            RATIO_GRAD_DRY_STITCHING = 7;
            // Up to 18 consecutive heating events accept a restart even with fewer data.
            MISF_HEAT_ACCEPTANCE = 18;

            // Stagnation acceptance counts; the valve cases need more samples, 8 and 14, before a
            // stagnation is accepted.
            MISF_STAGNATION_ACCEPTANCE_LOW = 5;
            MISF_STAGNATION_ACCEPTANCE_VALVE = 8;
            MISF_STAGNATION_ACCEPTANCE_HIGH = 5;
            MISF_STAGNATION_ACCEPTANCE_SIMMER = 5;
            MISF_STAGNATION_ACCEPTANCE_VALVE_SIMMER = 14;

            MISF_LID_OPEN_ACCEPTANCE = 3;

            TIME_RECOVER_AFTER_DRY = 50;
            // After 30 samples of error processing the handling is forced to finish.
            ERROR_PROCESSING_TIMEOUT_THRESHOLD = 30;

            // Scales the opening gradient by 0.8 during stagnation misfires.
            COEFF_GRAD_MISF_TOLERANCE = 0.8;

            TEMP_OFFSET_VALVE_CLOSE_WARN = 12;
            TEMP_OFFSET_BACK_TO_STOVE = 0;

            // 10 s to reconnect during cooking, with 240 s as the limit for scanning and
            // connecting.
            TIME_RECONNECT = 10;
            TIME_BLE_ADVERTISING = 240;

            COEFF_BASIS_TEMP_TRANSFORMATION = 1.5;

            // User action codes sent as signed bytes; each must stay distinct.
            ACTION_USER_DECREASE = 68;
            ACTION_USER_INCREASE = 73;
            ACTION_USER_OFF = 70;
            ACTION_USER_ON = 78;

            // control internal variables
            TEMP_MARGIN_REDUCE_DEFAULT = 2;
            VARIANCE_RATIO = 1.1;

            // Time corridors for the temperature-based misfire counters; rise is allowed 90 s,
            // falls 30 or 60 s.
            TIME_TURN_DOWN_TEMP_FALL = 30;
            TIME_TURN_ON_TEMP_RISE = 90;
            TIME_STEAM_TEMP_FALL = 30;
            TIME_COOL_TEMP_FALL = 60;

            // Small pieces get twice the overshoot time overhead of big pieces (20 against 10).
            COEFF_GRAD_TEMP_OVERSHOOT_S_PCS = 20;
            COEFF_GRAD_TEMP_OVERSHOOT_B_PCS = 10;

            // Overshoot estimation is clamped to between 1 and 4 degC; MIN must stay below MAX.
            TEMP_OVERSHOOT_MAX = 4;
            TEMP_OVERSHOOT_MIN = 1;

            GRAD_DESTEAMING_OVER = 0.005;
            GRAD_DESTEAMING_OK = 0.01;

            RATIO_WAIT_FOR_COOK_COMPLETE = 0.02;
            FACTOR_COOK_WEIGHT_NO_WAIT = (float)0.25;
            TEMP_TOL_PRESSURELESS = 2;

            // Negative cooling gradients; passive cooling is detected at -0.005 and forecast at
            // -0.03.
            GRAD_COOL_PASSIVE_MIN = -0.005;
            GRAD_COOL_PASSIVE_FORECAST = -0.03;
            COEFF_COOL_GRAD_BIG_PCS = 0.85;
            RATIO_MASS_GRAD = 15;

            CNT_TOO_LOW_LEVEL = 10;
            GRAD_DERIV_TEMPERATURE_REGAINING = 0.0015;
            TIME_IGNORE_COOLING_FAST = 45;

            FACTOR_POWER_REDUCED = (float)0.7;
            // Negative start value for the level change counter, so six samples pass before it
            // reaches zero.
            CNT_LEVEL_CHANGE_RESTART = -6;
            // Tolerated offline time is stretched by 1.4 and kept within 20 to 220 s; MIN must
            // stay below MAX.
            FACTOR_OFFLINE_SAFETY = (float)1.4;
            TIME_TOLERATED_OFFLINE_MIN = 20;
            TIME_TOLERATED_OFFLINE_MAX = 220;
            TIME_TO_REACH_KITCHEN = 15;

            // signal strength thresholds
            RSSI_GOOD = -60;
            RSSI_MODERATE = -75;
            RSSI_DISCONNECTED = -200;

            // cooling speeds and power factors
            GRAD_COOLING_FAST = -0.05;
            GRAD_COOLING_MED = -0.03;
            GRAD_COOLING_X_SLOW = -0.01;

            // Stretching factors for predictions; low power stretches by 12, steps by 8 and medium
            // by 2.5, while boost raises the base cooling gradient by 1.5.
            FACTOR_POWER_LOW = 12;
            FACTOR_POWER_MED = (float)2.5;
            FACTOR_POWER_STEP = 8;
            FACTOR_BOOST = (float)1.5;

            // temperature range defaults
            TEMP_TARGET_MIN = 50;
            TEMP_TOLERANCE_LOWTEMP = (float)7.5;
            // A gradient factor, not a temperature, applied on every switch to or from the stove.
            RATIO_GRAD_COOL_ON_OFF_STOVE = 1.2;
            TEMP_OVS_CORRECTION_VALVE_EARLY = (float)0.5;

            // big/small pcs definition
            FOOD_LIQUID_AMOUNT_BIG = (float)3.5;
            FOOD_SMALL_AMOUNT_BIG = (float)2.5;
            FOOD_SMALL_AMOUNT_SMALL = (float)0.5;
            FOOD_BIG_AMOUNT_NEUTRAL = (float)1.5;
            FOOD_BIG_VOLFACTOR_NEUTRAL = (float)0.5;
            // Neutral cooking time in minutes, not seconds like most time values here.
            FOOD_BIG_TIME_NEUTRAL = 15;
            FOOD_AMOUNT_USE_BOOST = (float)2.5;
        }
    }


}
