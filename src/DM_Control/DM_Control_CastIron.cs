/*
 * Specialises the controller for a cast iron stove. The constructor replaces the inherited tuning
 * constants, and three overrides adapt the overshoot estimate, the choice to switch off directly
 * and the reduced power level. While heating, the overshoot comes from the slope between two
 * captured readings. The foot point is the first reading above the start temperature plus a
 * threshold. The top point is the first reading above a level that depends on the target. Both
 * points are fields of this instance, are captured once, and are not reset here. They are filled
 * from inside EstimateOvershoot, so they are captured only as often as that override is called.
 * The overrides read inherited state such as state, currentTemp, time, targetTemperature and the
 * power levels.
 */
using System;
using System.Linq;

namespace DM_Control
{
    class DM_Control_CastIron:DM_Control
    {
        protected double GRAD_STEAM_DEFAULT;
        protected double COEFF_GRAD_COOL_CAST;

        protected double RATIO_GRAD_TEMP_OVS_CAST;

        protected double TEMP_GRAD_POINT_HIGH;
        protected double TEMP_GRAD_POINT_LOW;

        protected double TEMP_OVERSHOOT_OFFSET_LOW;

        /// <summary>
        /// A Time of 0 marks a point that is not yet captured, and a Temp of 0 is what
        /// EstimateOvershoot checks before using a point.
        /// </summary>
        protected TemperaturePoint gradFootPoint;
        protected TemperaturePoint gradTopPoint;

        /// <summary>
        /// Slope in degrees per time unit of the inherited time value. It is stored so it stays
        /// available after EstimateOvershoot returns.
        /// </summary>
        protected double gradPoint;
        protected double tempGradPoint;

        /// <summary>
        /// These assignments run after the base constructor, so they take precedence over any value
        /// it gave the same inherited fields.
        /// </summary>
        public DM_Control_CastIron():base()
        {
            MY_STOVE_KIND = StoveKind.Cast_Iron;
            TEMP_MARGIN_REDUCE_DEFAULT = 2;
            VARIANCE_RATIO = 1.15;
            TIME_TURN_DOWN_TEMP_FALL = 75;
            TIME_TURN_ON_TEMP_RISE = 180;
            COEFF_GRAD_TEMP_OVERSHOOT_S_PCS = 20;
            COEFF_GRAD_TEMP_OVERSHOOT_B_PCS = 10;
            TEMP_OVERSHOOT_MAX = 12;
            TEMP_OVERSHOOT_MIN = 4;
            GRAD_DESTEAMING_OVER = 0.005;
            GRAD_DESTEAMING_OK = 0.02;
            MISF_HEAT_ACCEPTANCE = 40;
            RATIO_MASS_GRAD = 30;
            CNT_TOO_LOW_LEVEL = 15;
            GRAD_COOL_PASSIVE_FORECAST = -0.025;
            GRAD_STEAM_DEFAULT = -0.25;
            COEFF_COOL_GRAD_BIG_PCS = 0.85;
            COEFF_GRAD_COOL_CAST = -0.08;

            FACTOR_POWER_REDUCED = 1;

            CNT_LEVEL_CHANGE_RESTART = -15;

            RATIO_GRAD_TEMP_OVS_CAST = 39.5;

            TIME_CAST_TURN_OFF_DIRECTLY = 420; //Time to turning off the power directly

            TEMP_GRAD_POINT_HIGH = 90;
            TEMP_GRAD_POINT_LOW = 50;

            TEMP_OVERSHOOT_OFFSET_LOW = 6;


            TIME_IGNORE_COOLING_FAST = 60;
            TIME_RETURN_TOLERANCE_BAND = 150;

            TEMP_OFFSET_BACK_TO_STOVE = -5;

            FACTOR_OFFLINE_SAFETY = 2;
            TIME_TOLERATED_OFFLINE_MIN = 20;
            TIME_TOLERATED_OFFLINE_MAX = 90;

            GRAD_COOLING_FAST = -0.04;            
            GRAD_COOLING_MED = -0.02;
            GRAD_COOLING_X_SLOW = -0.005;


            FACTOR_POWER_LOW = 6;
            FACTOR_POWER_MED = 3;
            FACTOR_POWER_STEP = 8;

            FOOD_AMOUNT_USE_BOOST = 1.5F; // foodamount, at above option boost is to be used

            TEMP_TARGET_MIN = 60;   // lower Target temperatures are not possible

            RATIO_GRAD_COOL_ON_OFF_STOVE = 2;

            TEMP_OVS_CORRECTION_VALVE_EARLY = 2F;
            MASS_STOVE = 3F;
            TEMP_STOVE = 300F;

            // Zeroed so both points start as "not captured".
            gradFootPoint = new TemperaturePoint();
            gradTopPoint = new TemperaturePoint();
            gradFootPoint.Time = 0;
            gradFootPoint.Temp = 0;
            gradTopPoint.Time = 0;
            gradTopPoint.Temp = 0;
            gradPoint = 0;
            tempGradPoint = 0;
        }

        /// <summary>
        /// Foot detection runs before top detection. If both are captured in the same call, their
        /// times match, and top detection replaces the foot with the fit's zero intercept at time
        /// 0. Example while heating: foot 40 °C at 100 and top 88 °C at 400 give a slope of 0.16,
        /// and 39.5 × 0.16 = 6.32, which lies inside the 4..12 clamp. With a low target, 6 is
        /// added, and 12.32 is clamped to 12.
        /// </summary>
        protected override float EstimateOvershoot(double grad)
        {
            GradFootPointDetection();
            GradTopPointDetection();

            double resOvs = TEMP_MARGIN_REDUCE_DEFAULT;
           
            if (state == DM_State.Heating)
            {
                
               if (gradTopPoint.Temp != 0 && gradFootPoint.Temp != 0)
                {
                    // Dividing by the time difference would give infinity or NaN if both points
                    // shared a time; the top point detection moves the foot to time 0 in that case.
                    gradPoint = (gradTopPoint.Temp - gradFootPoint.Temp) / (gradTopPoint.Time - gradFootPoint.Time);
                    resOvs = RATIO_GRAD_TEMP_OVS_CAST * gradPoint;
                    if (targetTemperature < TEMP_THRESHOLD_LOW_COOK)
                    {
                        resOvs = resOvs + TEMP_OVERSHOOT_OFFSET_LOW;
                    }
                }
                else
                {
                    // Before both points exist the estimate is 0, which the clamp below lifts to
                    // TEMP_OVERSHOOT_MIN, 4 with these constants.
                    resOvs = 0;
                }

                resOvs = Math.Max(TEMP_OVERSHOOT_MIN, resOvs);
                resOvs = Math.Min(TEMP_OVERSHOOT_MAX, resOvs);
            }
            else
            {
                if (state == DM_State.LowPowerControl)
                {
                    // In LowPowerControl the caller's gradient is used and no clamp applies, so a
                    // negative gradient gives a negative estimate.
                    resOvs = RATIO_GRAD_TEMP_OVS_CAST * grad;
                    if (targetTemperature < TEMP_THRESHOLD_LOW_COOK)
                    {
                        resOvs = resOvs + TEMP_OVERSHOOT_OFFSET_LOW;
                    }
                }
                else
                                    
                {
                    resOvs = 0;
                }

            }

            return (float) resOvs;                       
        }

        /// <summary>
        /// For a target above TEMP_THRESHOLD_LOW_COOK, the capture level is the target minus
        /// TEMP_OVERSHOOT_MAX, capped at 90. A target of 100 gives 88, and a target of 120 gives
        /// 90. Otherwise the level is 50.
        /// </summary>
        protected void GradTopPointDetection()
        {
            if (targetTemperature > TEMP_THRESHOLD_LOW_COOK)
            {
                tempGradPoint = Math.Min(TEMP_GRAD_POINT_HIGH, (targetTemperature - TEMP_OVERSHOOT_MAX));
            }
            else
            {
                tempGradPoint = TEMP_GRAD_POINT_LOW;
            }

            if ((gradTopPoint.Time == 0) && (currentTemp > tempGradPoint))
            {
                gradTopPoint.Time = time;
                gradTopPoint.Temp = currentTemp;
                if ((gradFootPoint.Temp == 0) || (gradFootPoint.Time == gradTopPoint.Time))
                {
                    // If no usable foot point exists, the zero intercept of the temperature fit
                    // stands in as the foot, at time 0.
                    gradFootPoint.Temp = LSE_Temperature.GetZeroIntercept();
                    gradFootPoint.Time = 0;
                }                
            }

        }

        /// <summary>
        /// Captures the first reading that exceeds T_start plus TEMP_THRESHOLD_START_HEAT, guarded
        /// by a Time still at 0.
        /// </summary>
        protected void GradFootPointDetection()
        {
            if ((gradFootPoint.Time == 0) && (currentTemp > T_start + TEMP_THRESHOLD_START_HEAT))
            {
                gradFootPoint.Time = time;
                gradFootPoint.Temp = currentTemp;
            }

        }

        /// <summary>
        /// Either condition alone returns true. The first applies while the temperature still
        /// rises: an estimate of RATIO_MASS_GRAD / meanHeatingGradient × powerFactor exceeds the
        /// remaining time plus TIME_COOLING_BIG_MARGIN. The second applies when the remaining time
        /// is under TIME_CAST_TURN_OFF_DIRECTLY, 420 here, so remTime 400 returns true whatever the
        /// gradient.
        /// </summary>
        protected override bool GetTurnOffDirectly(double remTime)
        {
            bool retVar = false;
            if(currentGrad > 0)
                if(RATIO_MASS_GRAD / meanHeatingGradient * powerFactor > remTime + TIME_COOLING_BIG_MARGIN)
                {
                    retVar = true;
                }
            if (remTime < TIME_CAST_TURN_OFF_DIRECTLY)
            {
                retVar = true;
            }
            
            return retVar;
        }

        /// <summary>
        /// Liquid and pasty food use the low level. Small pieces step up for large contents, capped
        /// at powerLevels − powerLevelStep, or step down for small ones, with a floor of 1. Big
        /// pieces start at the medium or low level depending on the target and are then scaled. A
        /// null food kind matches no case and returns 0.
        /// </summary>
        protected override int GetReduceLevel()
        {
            int reduceLevel = 0;
            // The short casts take the numeric values of the FoodAmount and Potsize enums, so this
            // product scales with those underlying values.
            float jouleFactorContent = ((short)cookProcessData.FoodAmount*0.01f) * cookProcessData.VolumeFactor * ((short)cookProcessData.Potsize);
            
            switch (cookProcessData.Foodkind)
            {
                case FoodKind.pasty:
                    reduceLevel = powerLevelLow;
                    break;
                case FoodKind.liquid:
                    reduceLevel = powerLevelLow;
                    break;
                case FoodKind.small_pieces:
                    
                    reduceLevel = powerLevelLow;
                    if (jouleFactorContent > FOOD_SMALL_AMOUNT_BIG)
                    {
                        reduceLevel = Math.Min(powerLevels - powerLevelStep, reduceLevel + powerLevelStep);
                    }
                    else if (jouleFactorContent < FOOD_SMALL_AMOUNT_SMALL)
                    {
                        reduceLevel = Math.Max(1, reduceLevel - powerLevelStep);
                    }

                    break;
                case FoodKind.big_pieces:
                    if (targetTemperature > TEMP_THRESHOLD_LOW_COOK) reduceLevel = powerLevelMed; else reduceLevel = powerLevelLow;
                        
                    float factor = 1F;
                    // Each ratio is capped at 2 before multiplying, and the product is then held
                    // to 0.5..2. For example, a content ratio of 1.5 with a volume ratio of 1
                    // gives 1.5, and medium level 4 becomes 6.
                    factor *= Math.Min(jouleFactorContent / FOOD_BIG_AMOUNT_NEUTRAL, 2);
                    factor *= Math.Min(FOOD_BIG_VOLFACTOR_NEUTRAL / cookProcessData.VolumeFactor, 2);
                    factor = Math.Max(Math.Min(factor, 2F), 0.5F);

                    reduceLevel = (int)Math.Round(reduceLevel * factor);
                    // The result is kept at least 1 and at most the smaller of powerLevels −
                    // powerLevelStep and twice the medium level.
                    reduceLevel = Math.Min(Math.Max(1, reduceLevel), Math.Min(powerLevels - powerLevelStep, 2 * powerLevelMed));
                    break;
            }


            return reduceLevel;
        }



    }
}
