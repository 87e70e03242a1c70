/*
 * Sets the induction tuning values that the shared DM_Control logic and Init read. The class
 * overrides neither MyStoveSettings nor MisfunctionManager, so the DM_Control versions apply.
 */
namespace DM_Control {
  internal class DM_Control_Induction : DM_Control {
    public DM_Control_Induction() {
      MY_STOVE_KIND = StoveKind.Induction;
      VARIANCE_RATIO = 1.1; // 1.0 is default ratio

      TIME_TURN_DOWN_TEMP_FALL = 40;
      TIME_TURN_ON_TEMP_RISE = 90;
      COEFF_GRAD_TEMP_OVERSHOOT_S_PCS = 20.0;
      COEFF_GRAD_TEMP_OVERSHOOT_B_PCS = 10.0;
      TEMP_OVERSHOOT_MAX = 4.0f;
      TEMP_OVERSHOOT_MIN = 1.0f;
      GRAD_DESTEAMING_OVER = 0.010;
      GRAD_DESTEAMING_OK = 0.050;
      // This is 22 here, against 30 for Gas and glass-ceramic.
      MISF_HEAT_ACCEPTANCE = 22;
      GRAD_COOL_PASSIVE_MIN = -0.005;
      GRAD_COOL_PASSIVE_FORECAST = -0.030;
      COEFF_COOL_GRAD_BIG_PCS = 0.85;
      RATIO_MASS_GRAD = 15.0;
      CNT_TOO_LOW_LEVEL = 8;
      TIME_IGNORE_COOLING_FAST = 45;

      FACTOR_POWER_REDUCED = 0.7f;
      CNT_LEVEL_CHANGE_RESTART = -4;
      TEMP_OFFSET_BACK_TO_STOVE = 0.0f;

      FACTOR_OFFLINE_SAFETY = 1.4f;
      TIME_TOLERATED_OFFLINE_MIN = 20;
      TIME_TOLERATED_OFFLINE_MAX = 90;
      GRAD_COOLING_FAST = -0.050;
      GRAD_COOLING_MED = -0.030;
      GRAD_COOLING_X_SLOW = -0.010;
      // This is 12 here, against 3 for Gas and 6 for glass-ceramic.
      FACTOR_POWER_LOW = 12.0f;
      FACTOR_POWER_MED = 2.5f;
      FACTOR_POWER_STEP = 8.0f;
      TEMP_TARGET_MIN = 50.0f;
      RATIO_GRAD_COOL_ON_OFF_STOVE = 1.2;
      TEMP_OVS_CORRECTION_VALVE_EARLY = 0.5f;

      MISF_LID_OPEN_ACCEPTANCE = 5;
      TEMP_FALL_SURE_STEAMING = 3.5f;
      TEMP_FALL_STEAMING = 1.5f;

      MASS_STOVE = 0.5f;
      // A temperature of 100 at a mass of 0.5 is the smallest stove model of the three; Gas uses
      // 600 at 0.5 and glass-ceramic 350 at 1.5.
      TEMP_STOVE = 100.0f;
    }
  }
}
