/*
 * Sets the glass-ceramic tuning values that the shared DM_Control logic reads. Against Gas and
 * Induction it reacts more slowly, with longer turn-down and turn-on times, and it models a
 * heavier stove.
 */
namespace DM_Control {
  internal class DM_Control_GlassCeramic : DM_Control {
    public DM_Control_GlassCeramic() {
      MY_STOVE_KIND = StoveKind.Glass_Ceramic;
      VARIANCE_RATIO = 1.15; // 1.0 is default ratio

      TIME_TURN_DOWN_TEMP_FALL = 50;
      TIME_TURN_ON_TEMP_RISE = 120;
      COEFF_GRAD_TEMP_OVERSHOOT_S_PCS = 20.0;
      COEFF_GRAD_TEMP_OVERSHOOT_B_PCS = 10.0;
      TEMP_OVERSHOOT_MAX = 4.0f;
      TEMP_OVERSHOOT_MIN = 1.0f;
      GRAD_DESTEAMING_OVER = 0.005;
      GRAD_DESTEAMING_OK = 0.020;
      MISF_HEAT_ACCEPTANCE = 30;
      GRAD_COOL_PASSIVE_MIN = -0.005;
      // Init copies this into meanCoolingGradient and bases steamingGradient on it, so passive
      // cooling starts at -0.025 here instead of -0.030.
      GRAD_COOL_PASSIVE_FORECAST = -0.025;
      COEFF_COOL_GRAD_BIG_PCS = 0.85;
      RATIO_MASS_GRAD = 20.0;
      CNT_TOO_LOW_LEVEL = 10;
      TIME_IGNORE_COOLING_FAST = 60;

      FACTOR_POWER_REDUCED = 0.6f;
      CNT_LEVEL_CHANGE_RESTART = -8;
      TEMP_OFFSET_BACK_TO_STOVE = 0.0f;

      FACTOR_OFFLINE_SAFETY = 1.6f;
      TIME_TOLERATED_OFFLINE_MIN = 20;
      TIME_TOLERATED_OFFLINE_MAX = 90;
      GRAD_COOLING_FAST = -0.045;
      GRAD_COOLING_MED = -0.020;
      GRAD_COOLING_X_SLOW = -0.005;
      FACTOR_POWER_LOW = 6.0f;
      FACTOR_POWER_MED = 3.0f;
      FACTOR_POWER_STEP = 8.0f;
      TEMP_TARGET_MIN = 50.0f;
      RATIO_GRAD_COOL_ON_OFF_STOVE = 1.5f;
      TEMP_OVS_CORRECTION_VALVE_EARLY = 0.5f;

      // MISF_LID_OPEN_ACCEPTANCE, TEMP_FALL_SURE_STEAMING and TEMP_FALL_STEAMING are not set here,
      // unlike Gas and Induction, and keep whatever DM_Control gives them.
      MASS_STOVE = 1.5f; // in kg
      TEMP_STOVE = 350.0f; // in degree celsius
    }
  }
}
