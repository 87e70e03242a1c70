namespace DM_Control
{
    using System;

    /// <summary>Methods that provide error/misfunction management and data tracking.</summary>
    public partial class DM_Control
    {
        /// <summary> 
        /// Calculates the side area of the pot.
        /// </summary>
        /// <returns>
        /// The surface area of the cookware's side in squared meters.
        /// </returns>
        protected float GetPotSideArea_m2()
        {
            // Mantle area 2πrh. Example: r 0.1 m and h 0.2 m give about 0.126 m².
            return (float)(potAttributes.Radius_m * 2f * Math.PI * potAttributes.Height_m);
        }

        /// <summary> 
        /// Calculates the bottom area of the pot.
        /// </summary>
        /// <returns>
        /// The surface area of the cookware's top in squared meters.
        /// </returns>
        protected float GetPotTopArea_m2()
        {
            // Area πr², which is about 0.0314 m² for r 0.1 m.
            return (float)(potAttributes.Radius_m * potAttributes.Radius_m * Math.PI);
        }

        /// <summary> 
        /// Calculates the volume of the pot.
        /// </summary>
        /// <returns>
        /// The volume of the cookware in liters.
        /// </returns>
        protected float GetPotVolume_l()
        {
            // Cubic metres times 1000 give litres. Example: r 0.1 m and h 0.2 m give about 6.28 l.
            return (float)(potAttributes.Radius_m * potAttributes.Radius_m * Math.PI * potAttributes.Height_m * 1000);
        }

        /// <summary>
        /// Calculates the current heat loss.
        /// </summary>
        /// <param name="temp">Current content temperature in centigrade.</param>
        /// <param name="powerLevel">Current power level.</param>
        /// <returns>Power loss in watts.</returns>
        protected float GetHeatLoss_W(float temp, int powerLevel)
        {
            // Temperatures are converted to kelvin with +273 for the fourth-power law. Only the
            // side and top area count, and the bottom is left out.
            float radiationLoss_W = (float)((GetPotSideArea_m2() + GetPotTopArea_m2()) * STEFAN_BOLTZMANN_CONST * EPSILON_RADIATION
            * (Math.Pow(temp + 273f, 4) - Math.Pow(TEMP_AMBIENT + 273f, 4)));

            // Convection is linear in the temperature difference. Below ambient, both terms turn
            // negative and mean heat gain.
            float convectionLoss_W = (float)((GetPotSideArea_m2() + GetPotTopArea_m2()) * ALPHA_CONVECTION * (temp - TEMP_AMBIENT));
            return radiationLoss_W + convectionLoss_W;
        }
        /// <summary>
        /// Calculates the approximate food heat capacity.
        /// </summary>
        /// <returns>Energy in kilojoules.</returns>
        protected float GetFoodHeatCapacity_kJ()
        {
            // Divided by 100 because FoodAmount is a percentage. Example: c = 4.19, 6.28 l, amount
            // 50, factor 1 and a rise of 80 K give about 1052.
            return (float)(SPECIFIC_HEAT_CAPACITY_WATER * GetPotVolume_l() * (short)cookProcessData.FoodAmount * cookProcessData.VolumeFactor
            * (targetTemperature - TEMP_AMBIENT)) / 100f;
        }

        protected double GetAbsorptionExponent()
        {
            // Any food kind not listed returns 0, which makes the power term in GetAbsorptionRate
            // equal 1.
            double retVal = 0d;

            // one profile for now
            switch (cookProcessData.Foodkind)
            {
                case FoodKind.big_pieces:
                    retVal = 0.2;
                    break;
                case FoodKind.liquid:
                    retVal = 0.2;
                    break;
                case FoodKind.pasty:
                    retVal = 0.2;
                    break;
                case FoodKind.small_pieces:
                    retVal = 0.2;
                    break;
            }

            return retVal;
        }

        protected double GetAbsorptionScaling()
        {
            // Any food kind not listed returns 0, so the absorption rate becomes 0.
            double retVal = 0d;
            // one profile for now
            switch (cookProcessData.Foodkind)
            {
                case FoodKind.big_pieces:
                    retVal = 0.003;
                    break;
                case FoodKind.liquid:
                    retVal = 0.003;
                    break;
                case FoodKind.pasty:
                    retVal = 0.003;
                    break;
                case FoodKind.small_pieces:
                    retVal = 0.003;
                    break;
            }

            return retVal;
        }

        protected double GetAbsorptionRate()
        {
            // A VolumeFactor of zero makes the power term infinite. Example: 6.28 l, amount 50,
            // factor 1 and scaling 0.003 give about 0.0094.
            return (GetPotVolume_l() * (short)cookProcessData.FoodAmount / 100f * Math.Pow(1 / cookProcessData.VolumeFactor, GetAbsorptionExponent()) * GetAbsorptionScaling());
        }

        protected void CalculateHeatAbsorption()
        {
            // for more details see documentation
            double absFoodT = (food_mass * SPECIFIC_HEAT_CAPACITY_WATER * (currentTemp - TEMP_AMBIENT));

            // First-order low pass of absorbed heat towards the equilibrium value. The product
            // absorptionRate * SAMPLE_TIME must stay below 1, or the value overshoots.
            absorbedHeatFood += ((absFoodT - absorbedHeatFood) * absorptionRate * SAMPLE_TIME);
            // The result turns negative once the absorbed heat exceeds the capacity.
            remainingHeatFood = heatCapacityFood - absorbedHeatFood;
        }

        /// <summary>
        /// Calculates the cool speed factor.
        /// </summary>
        /// <param name="remTime">Remaining time in seconds.</param>
        protected void CalculateCoolSpeedFactor(double remTime)
        {
            double ratio;   // actual part of the cooking time

            switch (cookProcessData.Foodkind)
            {
                case FoodKind.liquid:
                case FoodKind.pasty:
                    coolSpeedfactor = 1d;
                    break;
                case FoodKind.small_pieces:
                    // ratio is the remaining share of the cook time. A cook time of zero makes it
                    // infinite or NaN.
                    ratio = remTime / (cookProcessData.CookTime_min * 60f);
                    // A negative remaining time is excluded, because ln would return NaN for it.
                    if ((remTime >= 0) && (ratio < RATIO_TIME_FOOD_HOT_SMALL_PCS))
                    {
                        // ln(ratio) is negative below 1, which lowers the factor. Example: ratio
                        // 0.5 subtracts 0.693. A ratio of 0 gives negative infinity.
                        coolSpeedfactor = FACTOR_COOL_SPEED_SMALL_PCS + System.Math.Log(ratio);
                    }
                    else
                    {
                        coolSpeedfactor = 1d;
                    }

                    break;
                case FoodKind.big_pieces:

                    ratio = remTime / (cookProcessData.CookTime_min * 60f);
                    if ((remTime >= 0) && (ratio < RATIO_TIME_FOOD_HOT_BIG_PCS))
                    {
                        coolSpeedfactor = FACTOR_COOL_SPEED_BIG_PCS + System.Math.Log(ratio);
                    }
                    else
                    {
                        coolSpeedfactor = 1d;
                    }

                    break;
            }
        }

        private void waveReset()
        {
            through1 = new TemperaturePoint();
            through2 = new TemperaturePoint();
            crest = new TemperaturePoint();
            possibleCrestPoint = new TemperaturePoint();

            // WaveWarmRestart sets FirstFall. The state is then chosen again below from the
            // gradient sign, so this call must come first.
            WaveWarmRestart();

            through1.Time = time;
            // The troughs start above any reachable temperature, so in a fall the first sample
            // always becomes the new trough.
            through1.Temp = TEMP_MAX_ABSOLUTE + TEMP_TARGET_TOLERANCE; // initial restart value in order to avoid immediate detection
            through2.Time = time;
            through2.Temp = TEMP_MAX_ABSOLUTE + TEMP_TARGET_TOLERANCE; // initial restart value in order to avoid immediate detection

            // A gradient of zero counts as rising; a rise starts from the current sample, which
            // is its trough.
            if (currentGrad >= 0)
            {
                waveState = Wave_State.FirstRise;
                through1.Temp = currentTemp;
            }
            else
            {
                waveState = Wave_State.FirstFall;
            }
        }

        private void WaveWarmRestart()
        {
            crest.Time = time;
            crest.Temp = currentTemp;
            possibleCrestPoint.Time = time;
            possibleCrestPoint.Temp = currentTemp;
            waveLength = 0;
            waveHeight = 0;
            waveRiseTime = 0;
            waveFallTime = 0;
            waveTempGain = 0;
            // Minimum and maximum gradient start symmetric around zero, at plus and minus
            // GRAD_COOLING_DEFAULT.
            waveMinGrad = -GRAD_COOLING_DEFAULT;
            waveMaxGrad = GRAD_COOLING_DEFAULT;
            waveCoolGrad = GRAD_COOL_PASSIVE_FORECAST;
            waveState = Wave_State.FirstFall;
            waveCnt = 0;
            waveDetectionCompleted = false;
            // The step reference depends on the heating mode that is known at the time of the
            // restart.
            if (heatingMode == Wave_HeatingMode.PulsedHeating)
            {
                waveStepwiseRefGrad = GRAD_OFFSET_WAVE_FLAT_STEEP;
            }
            else
            {
                waveStepwiseRefGrad = GRAD_OFFSET_WAVE_FLAT_STEEP_UNKNOWN;
            }
        }
        private void WaveRecognition()
        {
            if ((heatingMode == Wave_HeatingMode.PulsedHeating) || (heatingMode == Wave_HeatingMode.UnknownHeating))
            {
                switch (waveState)
                {
                    // possible detected waves still not guaranteed, due to possible following fast cooling with small step rise as starting / rising
                    // only checked when the very new data was put into the least square estimator
                    // here in this section also several '*HeatingMode* := *KindOfHeatingSystem*' ... 
                    // ... setting possible due to gathered data (for robustness against impacts)
                    case Wave_State.FirstRise:
                        if (currentTemp > crest.Temp) // new crest
                        {
                            crest.Time = time;
                            crest.Temp = currentTemp;
                        }
                        else if (currentTemp < crest.Temp - TEMP_OFFSET_WAVE_INVERSION) // latest point was no crest 
                        {
                            waveState = Wave_State.FirstFall;
                            through1.Time = time;
                            through1.Temp = currentTemp;
                            through2.Time = time;
                            through2.Temp = currentTemp;
                            waveMinGrad = -GRAD_COOLING_DEFAULT;
                            waveMaxGrad = GRAD_COOLING_DEFAULT;
                        }

                        // Samples near the absolute maximum temperature or inside the boil band
                        // are left out of step detection.
                        if ((currentTemp < TEMP_MAX_ABSOLUTE - TEMP_TARGET_TOLERANCE) && !((currentTemp > boilLimitLow) && (currentTemp < boilLimitHigh)))        // restrict impact on max temperature, valve noise,
                        // boiling signatures, snack fryer start
                        {
                            // check for rising slope smaller than quasi stationary limit for dry cooking process
                            // also possible for first heating ramp after start or detected cooling wave
                            if ((currentGrad > waveMinGrad + waveStepwiseRefGrad) && (waveMinGrad < (waveMaxGrad / RATIO_GRAD_WAVE_RISE_FLAT)))
                            {
                                crest.Time = possibleCrestPoint.Time;
                                crest.Temp = possibleCrestPoint.Temp;
                                waveHeight = crest.Temp - through1.Temp;
                                waveTempGain = waveHeight;
                                waveRiseTime = (int)(crest.Time - through1.Time);
                                waveLength = waveRiseTime;
                                waveCnt += 1;
                                waveState = Wave_State.Rise;
                                through1.Time = crest.Time;
                                through1.Temp = crest.Temp;
                                waveMinGrad = -GRAD_COOLING_DEFAULT;
                                waveMaxGrad = GRAD_COOLING_DEFAULT;
                            }

                            // A new maximum also resets the minimum, so the minimum always tracks
                            // the flattest gradient after the latest maximum. possibleCrestPoint
                            // holds where it occurred.
                            if (currentGrad > waveMaxGrad)
                            {
                                waveMaxGrad = currentGrad;
                                waveMinGrad = currentGrad;
                            }

                            if (currentGrad < waveMinGrad)
                            {
                                waveMinGrad = currentGrad;
                                possibleCrestPoint.Time = time;
                                possibleCrestPoint.Temp = currentTemp;
                            }
                        }
                        break;

                    case Wave_State.FirstFall:
                        if (currentTemp < through1.Temp) // new through
                        {
                            through1.Time = time;
                            through1.Temp = currentTemp;
                        }
                        else if (currentTemp > through1.Temp + TEMP_OFFSET_WAVE_INVERSION) // latest point was no through
                        {
                            waveState = Wave_State.Rise;
                            waveFallTime = (int)(through1.Time - crest.Time);
                            // The interval is shortened by TIME_COOLING_SMALL_MARGIN before
                            // dividing. When the interval equals the margin, the denominator
                            // becomes zero.
                            waveCoolGrad = (through1.Temp - crest.Temp) / (through1.Time - crest.Time - TIME_COOLING_SMALL_MARGIN);  // time in seconds (will be converted in ms during calculation of cool speed)
                            crest.Time = through1.Time;
                            crest.Temp = through1.Temp;
                            waveMinGrad = -GRAD_COOLING_DEFAULT;
                            waveMaxGrad = GRAD_COOLING_DEFAULT;
                        }

                        if (currentTemp < TEMP_MAX_ABSOLUTE - TEMP_TARGET_TOLERANCE && !(currentTemp > boilLimitLow && currentTemp < boilLimitHigh))
                        {
                            // This mirrors the rise check: a drop in gradient from a steep maximum
                            // marks a stepwise trough at possibleCrestPoint.
                            if ((currentGrad < waveMaxGrad - waveStepwiseRefGrad) && (waveMaxGrad > (waveMinGrad / RATIO_GRAD_WAVE_FALL_FLAT)))
                            {
                                through1.Time = possibleCrestPoint.Time;
                                through1.Temp = possibleCrestPoint.Temp;
                                waveHeight = through1.Temp - crest.Temp;
                                waveTempGain = waveHeight;
                                waveFallTime = (int)(through1.Time - crest.Time);
                                waveLength = waveFallTime;
                                waveCoolGrad = (through1.Temp - crest.Temp) / (through1.Time - crest.Time - TIME_COOLING_SMALL_MARGIN);
                                waveCnt += 1;
                                // A stepwise fall is taken as proof of pulsed heating. Unknown
                                // mode therefore moves only towards pulsed at this point.
                                if (heatingMode == Wave_HeatingMode.UnknownHeating)
                                {
                                    heatingMode = Wave_HeatingMode.PulsedHeating;
                                }
                                crest.Time = through1.Time;
                                crest.Temp = through1.Temp;
                                waveMinGrad = -GRAD_COOLING_DEFAULT;
                                waveMaxGrad = GRAD_COOLING_DEFAULT;
                            }

                            if (currentGrad < waveMinGrad)
                            {
                                waveMinGrad = currentGrad;
                                waveMaxGrad = currentGrad;
                            }

                            if (currentGrad > waveMaxGrad)
                            {
                                waveMaxGrad = currentGrad;
                                possibleCrestPoint.Time = time;
                                possibleCrestPoint.Temp = currentTemp;
                            }
                        }

                        // check for continuous heating
                        if (heatingMode == Wave_HeatingMode.UnknownHeating)
                        {
                            if (Math.Abs(currentGrad) < GRAD_TOO_LOW_HEATING && !(currentTemp > boilLimitLow && currentTemp < boilLimitHigh) && !(currentTemp > TEMP_VALVE_LEAKING)) // excluding boiling & saturated air influences
                            {
                                // The switch happens on the sample after the count has passed
                                // CNT_CONTINUOUS_HEAT. Any sample that does not qualify restarts
                                // the count.
                                if (continuousHeatCnt > CNT_CONTINUOUS_HEAT)
                                {
                                    heatingMode = Wave_HeatingMode.ContinuousHeating;
                                }
                                else
                                {
                                    continuousHeatCnt++;
                                }
                            }
                            else
                            {
                                continuousHeatCnt = 0;
                            }
                        }
                        break;

                    case Wave_State.Rise:
                        if (currentTemp > crest.Temp) // new crest
                        {
                            crest.Time = time;
                            crest.Temp = currentTemp;
                        }
                        else if (currentTemp < crest.Temp - TEMP_OFFSET_WAVE_INVERSION) // latest point was no crest 
                        {
                            waveState = Wave_State.Fall;
                            waveRiseTime = (int)(crest.Time - through1.Time);
                            waveHeight = crest.Temp - through1.Temp;
                            through2.Time = time;
                            through2.Temp = currentTemp;
                        }

                        if ((currentGrad > waveMinGrad + waveStepwiseRefGrad) && (waveMinGrad < (waveMaxGrad / RATIO_GRAD_WAVE_RISE_FLAT)))
                        {
                            crest.Time = possibleCrestPoint.Time;
                            crest.Temp = possibleCrestPoint.Temp;
                            waveHeight = crest.Temp - through1.Temp;
                            waveTempGain = waveHeight;
                            waveRiseTime = (int)(crest.Time - through1.Time);
                            waveLength = waveRiseTime;
                            waveCnt += 1;
                            through1.Time = crest.Time;
                            through1.Temp = crest.Temp;
                            waveMinGrad = -GRAD_COOLING_DEFAULT;
                            waveMaxGrad = GRAD_COOLING_DEFAULT;
                        }

                        if (currentGrad > waveMaxGrad)
                        {
                            waveMaxGrad = currentGrad;
                            waveMinGrad = currentGrad;
                        }

                        if (currentGrad < waveMinGrad)
                        {
                            waveMinGrad = currentGrad;
                            possibleCrestPoint.Time = time;
                            possibleCrestPoint.Temp = currentTemp;
                        }

                        // check for continuous heating
                        if (heatingMode == Wave_HeatingMode.UnknownHeating)
                        {
                            if (!(currentTemp > boilLimitLow && currentTemp < boilLimitHigh) && !(currentTemp > TEMP_VALVE_LEAKING)) // excluding boiling & saturated air influences
                            {
                                // for low power levels we have to evaluate the slope
                                if (currentGrad > 0 && LSE_Temperature.GetNumOfRegressionPoints() <= POINTS_STABLE_GRAD && (meanHeatingGradient * currentPowerLevel) < (currentGrad * powerLevels * RATIO_GRAD_HEAT_FULL_REDUCED))
                                {
                                    heatingMode = Wave_HeatingMode.PulsedHeating;
                                }
                                else if (currentTemp > through1.Temp + TEMP_RISE_CONTINUOUS)
                                {
                                    if (continuousHeatCnt > CNT_CONTINUOUS_HEAT)
                                    {
                                        heatingMode = Wave_HeatingMode.ContinuousHeating;
                                    }
                                    else
                                    {
                                        continuousHeatCnt++;
                                    }
                                }
                                else
                                {
                                    continuousHeatCnt = 0;
                                }
                            }
                        }
                        break;

                    case Wave_State.Fall:
                        if (currentTemp < through2.Temp) // new through
                        {
                            through2.Time = time;
                            through2.Temp = currentTemp;
                        }
                        else if (currentTemp > through2.Temp + TEMP_OFFSET_WAVE_INVERSION) // latest point was no through
                        {
                            waveState = Wave_State.Rise;
                            waveFallTime = (int)(through2.Time - crest.Time);
                            // One full wave runs from the previous trough to this one, and the
                            // gain is the temperature difference between the two troughs.
                            waveLength = (int)(through2.Time - through1.Time);
                            waveTempGain = through2.Temp - through1.Temp;
                            waveCoolGrad = (through2.Temp - crest.Temp) / (through2.Time - crest.Time - TIME_COOLING_SMALL_MARGIN);
                            waveDetectionCompleted = true;
                            crest.Time = time;
                            crest.Temp = currentTemp;
                            waveCnt += 1;
                            // At least two falls are required, so the settling dip of a continuous
                            // ramp is not taken as pulsing.
                            if (heatingMode == Wave_HeatingMode.UnknownHeating && waveCnt >= 2)  // avoid wave detection due to continuous heating without power-off (settling grad in temp rise)
                            {
                                heatingMode = Wave_HeatingMode.PulsedHeating;
                            }
                            through1.Time = through2.Time;
                            through1.Temp = through2.Temp;
                            waveMinGrad = -GRAD_COOLING_DEFAULT;
                            waveMaxGrad = GRAD_COOLING_DEFAULT;
                        }
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Continuous heating uses its own inversion offset. The default case sets all
                // three points to the current sample and starts in Rise.
                switch (waveState) // only wave recognition for hints about time constants of control circuit
                {
                    // first falling or rising state cannot be detected (simple assumption)
                    case Wave_State.Rise:
                        if (currentTemp > crest.Temp) // new crest
                        {
                            crest.Time = time;
                            crest.Temp = currentTemp;
                        }
                        else if (currentTemp < crest.Temp - TEMP_OFFSET_WAVE_INVERSION_CONTINUOUS) // latest point was no crest 
                        {
                            through2.Time = time;
                            through2.Temp = currentTemp;
                            waveState = Wave_State.Fall;
                        }
                        break;

                    case Wave_State.Fall:
                        if (currentTemp < through2.Temp) // new through
                        {
                            through2.Time = time;
                            through2.Temp = currentTemp;
                        }
                        else if (currentTemp > through2.Temp + TEMP_OFFSET_WAVE_INVERSION_CONTINUOUS) // latest point was no through
                        {
                            // The first completed wave after entering this branch only sets up the
                            // troughs, and no wave data is derived from it.
                            if (waveCnt != 0)
                            {
                                waveHeight = crest.Temp - through1.Temp;
                                if (waveTempGain != 0)
                                {
                                    // A gain of exactly zero means it has not been set yet, so the
                                    // first value is taken without filtering.
                                    waveTempGain = waveTempGain * COEFF_LOWPASS_OLD_FORECAST + (through2.Temp - through1.Temp) * COEFF_LOWPASS_NEW_FORECAST; // low pass
                                }
                                else
                                {
                                    waveTempGain = through2.Temp - through1.Temp;
                                }
                                waveLength = (int)(through2.Time - through1.Time);
                                // Unlike the pulsed branch, no margin is subtracted here, and the
                                // new slope is blended with the previous one through the low-pass
                                // coefficients.
                                waveCoolGrad = waveCoolGrad * COEFF_LOWPASS_OLD_FORECAST + ((through2.Temp - crest.Temp) / (through2.Time - crest.Time)) * COEFF_LOWPASS_NEW_FORECAST;
                                waveDetectionCompleted = true;
                            }
                            waveCnt++;
                            crest.Time = time;
                            crest.Temp = currentTemp;
                            through1.Time = through2.Time;
                            through1.Temp = through2.Temp;
                            waveState = Wave_State.Rise;
                        }
                        break;

                    default:
                        waveState = Wave_State.Rise;
                        crest.Time = time;
                        crest.Temp = currentTemp;
                        through1.Time = time;
                        through1.Temp = currentTemp;
                        through2.Time = time;
                        through2.Temp = currentTemp;
                        break;
                }
            }
        }
        /// <summary>
        /// Calculates the average of the current gradient for steaming detection.
        /// </summary>
        protected void SteamGradientAverage()
        {
            if (cookProcessData.CoolingBehaviour == Cooling.slow)
            {
                // use non-temperature filtered gradient for smaller time constant
                if (currentGrad < 0)
                {
                    // The gradient is scaled by a factor that moves from COEFF_GRAD_SETTLE_RATIO
                    // towards 1 with time constant 2 * TIME_TAO_COOL_GRAD_SETTLE after
                    // requestTime. At requestTime the factor equals the coefficient. After one
                    // constant, 2 * TIME_TAO, it reaches the coefficient plus 63% of the remaining
                    // gap.
                    steamingGradient = powerLevelInfo[powerLevelOffStove].newValues(((COEFF_GRAD_SETTLE_RATIO
                    + (1d - COEFF_GRAD_SETTLE_RATIO) * (1 - Math.Exp(-(time - requestTime) / (2 * TIME_TAO_COOL_GRAD_SETTLE))))
                    * currentGrad), currentTemp, time);  // taking influence of factor cool speed factor away
                }
                else
                {
                    // bad measurement
                    steamingGradient = powerLevelInfo[powerLevelOffStove].newValues(coolGrad, currentTemp, time);
                    // use the average like in the heating areas
                }
            }
            else
            {
                // just for fast cooling in order to not corrupt calculations --> no detection anyway (misf & leakage)
                steamingGradient = currentGrad;
            }
        }

        /// <summary>
        /// Clears all displayed messages and/or requests.
        /// </summary>
        protected void ClearDisplayedCommand()
        {
            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.NoMessage);
            messageToDisplay = CreateOrdinaryMessageEventArgs(UserMessages.NoMessage);
        }

        /// <summary>
        /// Manages the information that should be displayed on the screen - requests or messages.
        /// </summary>
        protected void DisplayNewMessage()
        {
            // check if we should display new message (if we do not have any request or if we have decision message)
            if (!messageToDisplay.ShowButton || infoMessage.ShowButton)
            {
                // A message with a button stays on screen until a new message that also has a
                // button arrives. Any message without a button is always replaced.
                messageToDisplay = infoMessage;
            }

            // if we have message or request show it on the screen
            NotifyOrdinaryMessage(messageToDisplay);
        }

        /// <summary>
        /// Calculates the current allowed misfunction threshold based on the parameters of the food recipe.
        /// </summary>
        protected void CalculateMisfunctionTolerance()
        {
            // FoodAmount is taken as a percentage through the 0.01 factor. Example: amount 50,
            // VolumeFactor 1, Potsize 4 gives 2.0.
            float dishMetric = (short)cookProcessData.FoodAmount * 0.01f * cookProcessData.VolumeFactor * (short)cookProcessData.Potsize;
            // The metric is divided by 1.2 and clamped to 0.75..1.8. Example: 2.0 / 1.2 = 1.667,
            // which stays within the range, and a metric of 3.0 gives 1.8.
            misfToleranceFood = Math.Min(Math.Max(0.75f, dishMetric / 1.2f), 1.8f);
        }
        
        /// <summary>
        /// Manages the misfunction detection for different conditions/situations.
        /// New errors are saved in "detectedError" variable. Following errors overwrites "detectedError".
        /// </summary>
        protected virtual void MisfunctionManager()
        {
            double varTest = LSE_Temperature.GetVariance();

            // misfunction monitoring --> Heating
            if (state == DM_State.Heating)
            {
                if ((currentTemp < T_start + TEMP_MISF_DETECT_THRESHOLD) && (currentGrad < GRAD_MISF_NO_GROWTH)) // criteria to detect misfunction_1a
                {
                    if (misfHeatCount >= MISF_HEAT_ACCEPTANCE) // number repetition
                    {
                        if ((currentTemp > T_start) && (currentGrad > 0))
                        {
                            // sign of successful cooking start --> no misfunction
                        }
                        else
                        {
                            // ORed so that bits from other detectors are kept. The value includes
                            // bit 0x4, which the clearance at the end of this method tests.
                            detectedErrors |= (int)Errorcodes.HEATING_NOT_ON; // set misfunction-bit and save it until error displayed on the screen
                            misfHeatCount = 0f;
                        }
                    }
                    else
                    {
                        // The factor is divided by max(misfToleranceFood, 1). A tolerance below 1
                        // therefore never speeds up counting, and a tolerance above 1 slows it
                        // down. Example: tolerance 1.5 and factor 1 add about 0.667 per sample.
                        float factor = 1;
                        if (currentTemp <= TEMP_RANGE_MIN)
                        {
                            // casserole seems to be frozen
                            factor = FACTOR_MISF_FROZEN_FOOD;
                        }
                        else if (T_start > TEMP_THRESHOLD_COLD_START && currentGrad < 0) // quickly falling heating gradient at start (no cool food at start condition)
                        {
                            factor = FACTOR_MISF_WARM_START;
                        }
                        if (UseBoost())
                        {
                            factor *= FACTOR_BOOST;
                        }
                        else if (currentPowerLevel < powerLevels) // basically low powerlevel
                        {
                            factor *= FACTOR_MISF_LOW_POWER;
                        }
                        // misfHeatCount increment seems to be a problem with low amount of food
                        misfHeatCount += factor / Math.Max(misfToleranceFood,1);
                    }
                }
                else // no misfunction behaviour, reset counter
                {
                    misfHeatCount = 0f;
                }
            }

            if (state == DM_State.Heating && ((cookProcessData.Foodkind != FoodKind.liquid && cookProcessData.Foodkind != FoodKind.pasty) || cookProcessData.UseSieve)) // misfunction monitoring --> dry start
            {
                if ((T_start < TEMP_THRESHOLD_COLD_START)) // only for cold start --> warm start is detected by general misfunction detection
                {
                    // test if the temperature is rising
                    if ((currentTemp < TEMP_THRESHOLD_DRY_START_DETECTION_END) && (currentGrad > 0) && (currentTemp > T_start + TEMP_DRY_DETECT_THRESHOLD))
                    {
                        double varGrad = LSE_Gradient.GetVariance();
                        if (varGrad > VAR_THRESHOLD_DRY_START)
                        {
                            // The large negative value stops further dry-start detection. The
                            // count cannot climb back above MISF_DRY_START_ACCEPTANCE unless it is
                            // reset below after a cooling gradient. The clearance at the end of this
                            // method also reads it as "search completed".
                            misfDryStartCount = -1000000; // just search once
                        }
                        else
                        {
                            if (misfDryStartCount > MISF_DRY_START_ACCEPTANCE)
                            {
                                misfDryStartCount = 0f;
                                detectedErrors |= (int)Errorcodes.DRY_START; // set misfunction-bit and save it until error displayed on the screen
                                dryDetectionTime = (int)time;
                            }
                            else
                            {
                                float contribIncrement = 1;
                                double grad = LSE_Gradient.GetLastEstimation();
                                // A very small positive estimated gradient, between 0 and 0.001,
                                // adds 2 instead of 1, so a flat dry rise reaches the acceptance
                                // sooner.
                                if (grad > 0 && grad < 0.001)
                                {
                                    contribIncrement++;
                                }
                                if (currentPowerLevel < powerLevels) // basically low powerlevel
                                {
                                    contribIncrement *= FACTOR_MISF_LOW_POWER;
                                }
                                // Example: with the small-gradient case and a low power level, one
                                // sample adds 2 * FACTOR_MISF_LOW_POWER.
                                misfDryStartCount += contribIncrement;
                            }
                        }
                    }
                    else
                    {
                        if (currentGrad < 0)
                        {
                            misfDryStartCount = 0f; // reset if we have cooled down
                        }
                    }
                }
            }

            // misfunction monitoring --> Stagnation
            // check timeout for register new error - when new error comes up in meanwhile then old would be overwritten and dispalayed error msg would be not consitent with the detected errors (e.g. leakage)
            if (time >= (errorProcessingTimeout + ERROR_PROCESSING_TIMEOUT_THRESHOLD) && state == DM_State.Heating)
            {
                // e adds acceptance samples in inverse proportion to the main ramp gradient, so a
                // slow ramp waits longer. Example: COEFF_GRAD_MISF_TOLERANCE 10 and mainRampGrad
                // 0.5 give e = 20.
                int e = (int)Math.Abs(Math.Round(COEFF_GRAD_MISF_TOLERANCE / mainRampGrad));
                // check temperature
                if (currentTemp > T_start + TEMP_MISF_DETECT_THRESHOLD) // not too early at the start
                {
                    // consider different criteria for false detection
                    // gradually checked because of readability (and due to computational time on MCU :-))
                    if (currentGrad < GRAD_MISF_NO_GROWTH || (currentGrad < GRAD_MISF_NOISY && varTest > VAR_MISF_NOISY) // wave influence - valve gets quite some energy
                        || (currentGrad < mainRampGrad / RATIO_GRAD_DRY_STITCHING && mainRampGrad < GRAD_THRESHOLD_HOT_CLOSE))
                    {
                        // check temperature separately in order to have special criteria for detection
                        if (currentTemp < boilLimitLow) // open pot or reduced power no pressure valve
                        {
                            // Below boilLimitLow, the low acceptance applies with no e added.
                            // Between the boil limits and above them, e is added to the threshold.
                            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_LOW)
                            {
                                misfStagnationCount = 0f;
                                dryDetectionTime = (int)time;
                                if (cookProcessData.UseSieve)
                                {
                                    detectedErrors |= (int)Errorcodes.TEMP_STAGN_BELOW_DRY; // set misfunction-bit and save it until error displayed on the screen
                                }
                                else
                                {
                                    detectedErrors |= (int)Errorcodes.TEMP_STAGN_BELOW_BURN;
                                }
                            }
                            else
                            {
                                // taking into account duration after leakage to avoid constant output of missing cover (while dry cooking still residual or hot environment temperature)
                                if (time > dryDetectionTime + TIME_RECOVER_AFTER_DRY)
                                {
                                    // Counting pauses for TIME_RECOVER_AFTER_DRY after a dry
                                    // detection, so residual heat does not repeat the error
                                    // straight away.
                                    misfStagnationCount++;
                                }
                            }
                        }
                        else if (currentTemp < boilLimitHigh) // closed pot due to pressure valve
                        {
                            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_VALVE + e)
                            {
                                misfStagnationCount = 0f;
                                dryDetectionTime = (int)time;
                                if (cookProcessData.UseSieve)
                                {
                                    detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_DRY;
                                }
                                else
                                {
                                    detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_BURN;
                                }
                            }
                            else
                            {
                                misfStagnationCount++;
                            }
                        }
                        else // opened pressure valve while cooking (can it be a misfunction ???)
                        {
                            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_HIGH + e)
                            {
                                misfStagnationCount = 0f;
                                dryDetectionTime = (int)time;
                                if (cookProcessData.UseSieve)
                                {
                                    detectedErrors |= (int)Errorcodes.TEMP_STAGN_ABOVE_DRY;
                                }
                                else
                                {
                                    detectedErrors |= (int)Errorcodes.TEMP_STAGN_ABOVE_BURN;
                                }
                            }
                            else
                            {
                                misfStagnationCount++;
                            }
                        }
                    }
                    else
                    {
                        // The count is reset only above GRAD_MISF_UNCERTAIN_GROWTH. Between that
                        // and the stagnation criteria it is kept as it is.
                        if (currentGrad > GRAD_MISF_UNCERTAIN_GROWTH) // reset outside stagnation area
                        {
                            misfStagnationCount = 0f;
                        }
                        else
                        {
                            // in the critical area between leakage and growing temperature
                        }
                    }
                }
            }
            else
            {
                if (time >= (errorProcessingTimeout + ERROR_PROCESSING_TIMEOUT_THRESHOLD) && state == DM_State.LowPowerControl)
                {
                    // for low power level simmering heat output not guaranteed at all times (~every 20sec PWx)
                    // idea: if we detect stagnation (rise or down) then switch off (+X sec) due to fallouts in PWx ...
                    // ... in order to detect major deviations in power ouput below the pressure valve temperature area
                    if (waveCnt > 2) // let the power controler settle, wave detection shorter influences can only be measured for full power only
                    {
                        double coeff; // wave influence with relation to the amount of temperature change in the interval
                        switch (heatingMode)
                        {
                            case Wave_HeatingMode.PulsedHeating:
                                coeff = COEFF_TEMP_FALL_PULSED;
                                break;

                            case Wave_HeatingMode.ContinuousHeating:
                                coeff = COEFF_TEMP_FALL_CONTINUOUS;
                                break;

                            default:
                                coeff = COEFF_TEMP_FALL_UNKNOWN;
                                break;
                        }

                        // check stagnation irrespective of how cold it got to
                        if (waveTempGain > 0 && waveHeight > 0 && currentTemp < crest.Temp - waveHeight * coeff)
                        {
                            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_SIMMER)
                            {
                                // can only be leakage (dry cooking)
                                misfStagnationCount = 0f;
                                dryDetectionTime = (int)time;
                                // depending on temperature area set error
                                if (currentTemp < boilLimitLow) // open pot
                                {
                                    if (cookProcessData.UseSieve)
                                    {
                                        detectedErrors |= (int)Errorcodes.TEMP_STAGN_BELOW_DRY; // set misfunction-bit and save it until error displayed on the screen
                                    }
                                    else
                                    {
                                        detectedErrors |= (int)Errorcodes.TEMP_STAGN_BELOW_BURN;
                                    }
                                }
                                else if (currentTemp < boilLimitHigh) // closed pot with pressure valve
                                {
                                    if (cookProcessData.UseSieve)
                                    {
                                        detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_DRY;
                                    }
                                    else
                                    {
                                        detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_BURN;
                                    }
                                }
                                else // first open pressure valve
                                {
                                    if (cookProcessData.UseSieve)
                                    {
                                        detectedErrors |= (int)Errorcodes.TEMP_STAGN_ABOVE_DRY;
                                    }
                                    else
                                    {
                                        detectedErrors |= (int)Errorcodes.TEMP_STAGN_ABOVE_BURN;
                                    }
                                }
                            }
                            else
                            {
                                misfStagnationCount++;
                            }
                        }
                        else // temperature is not so far away from the wave crest
                        {
                            // immediate reset
                            misfStagnationCount = 0f;
                        }
                    }

                    // further check during simmering between boil temperature and the valve temperature
                    if (currentTemp > boilLimitLow && currentTemp < boilLimitHigh)
                    {
                        if (currentTemp > T_start + TEMP_MISF_DETECT_THRESHOLD) // start detection later, because we have temperature peaks especially at lower power levels
                        {
                            if (currentGrad < GRAD_MISF_NO_GROWTH || (currentGrad < GRAD_MISF_NOISY && varTest > VAR_MISF_NOISY) // hot environment cools us or noise
                            || (currentGrad < mainRampGrad / RATIO_GRAD_DRY_STITCHING)) // no valve evaporation because of reduced gradient
                            {
                                // due to possible low flow rate we should have a higher acceptance counter as in the pre-boil area
                                if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_VALVE_SIMMER)
                                {
                                    misfStagnationCount = 0f;
                                    dryDetectionTime = (int)time;
                                    if (cookProcessData.UseSieve)
                                    {
                                        detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_DRY; // set misfunction-bit and save it until error displayed on the screen
                                    }
                                    else
                                    {
                                        detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_BURN;
                                    }
                                }
                                else
                                {
                                    // increment counter faster if we are outside the acceptable boil temperature range
                                    if (currentTemp < targetTemperature - TEMP_TARGET_TOLERANCE || currentTemp > targetTemperature + TEMP_TARGET_TOLERANCE)
                                    {
                                        misfStagnationCount++;
                                    }
                                    else
                                    {
                                        // Inside the target band, each sample adds only 0.1, so
                                        // detection there takes ten times as many samples as
                                        // outside it.
                                        misfStagnationCount += 0.1f;
                                    }                                    
                                }
                            }
                            else // we increased gradient again and have normal boiling behaviour 
                            {
                                misfStagnationCount = 0f;
                            }
                        }
                    }
                }
            }

            // lid opening detection (only in valid heating phases, cooking end, pause) - only available before error channel is set
            // due to simplicity lid opening before the very first heating start is detected (thanks to dish effects this should be Ok. Otherwise, mask the area with state max-heating power)
            if (time >= (errorProcessingTimeout + ERROR_PROCESSING_TIMEOUT_THRESHOLD) && state < DM_State.SteamingEnter && !errorProcessingFlag)
            {
                // lid opening at lower temperatures - falling temperature as misfunction trigger
                if (currentTemp < boilLimitHigh) // open pressure valve (tolerance +-1°C)
                {
                    // A single fall of TEMP_FALL_OPENING below the recorded maximum is enough.
                    // Otherwise the accumulated count of smaller per-sample drops has to reach
                    // MISF_LID_OPEN_ACCEPTANCE.
                    if (currentTemp < maxT - TEMP_FALL_OPENING || misfLidOpenCount >= MISF_LID_OPEN_ACCEPTANCE)
                    {
                        // number acceptance for condition fulfillment
                        if (steamTimer.IsStarted()) // cooling already completed + message already displayed !!
                        {
                            // clear - some time elapsed since cooling-completion detection
                            ClearDisplayedCommand();

                            // information of new cooling area
                            if (cookProcessData.CoolingBehaviour == Cooling.fast)
                            {
                                infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingFast);
                            }
                            else
                            {
                                infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingSlow);
                            }
                            state = DM_State.SteamingControl;
                            currentPowerLevel = 0;
                        }
                        else
                        {
                            // The current temperature is compared with the value from four samples
                            // back. A drop of more than half of TEMP_FALL_OPENING across that
                            // window is required, so a slow decline on the plate does not count as
                            // an opening.
                            if (currentTemp < LSE_Temperature.GetBack_nElements(4) - TEMP_FALL_OPENING / 2f) // avoid incorrect openings with slow dropping temperature on the cooking plate
                            {
                                misfLidOpenCount = 0;
                                // This is a plain assignment rather than an OR, so any other
                                // pending bits are replaced by the lid-opening value alone.
                                detectedErrors = (int)Errorcodes.LID_OPEN;

                                tempBeforeOpening = currentTemp; // save the current temperature to perform reaction when lid is finally closed !! remind it due to display
                                gradientBeforeOpening = currentGrad; // save the current gradient value for faster reaction after lid closing
                            }
                        }
                    }
                    else if (currentTemp < prevTemp - TEMP_FALL_MAYBE_OPENING)
                    {
                        misfLidOpenCount++;
                    }
                    else
                    {
                        misfLidOpenCount = 0;
                    }
                }
                else // // close or open to pressure valve (tolerance +-1°C)
                {
                    // additional conditions only above pressure valve opening boarder
                    // avoid other misdetection
                    bool powerOffCase = false;
                    if (state == DM_State.PowerOffEnter || state == DM_State.PowerOffTransient || state == DM_State.PowerOffControl || state == DM_State.OffTheStove)
                    {
                        powerOffCase = true;
                    }
                    // with power off evaluate the cool gradient instead
                    if (!powerOffCase && currentTemp < prevTemp - TEMP_FALL_STEAMING
                    || ((powerOffCase && currentGrad < RATIO_GRAD_COOL_STEAM * meanCoolingGradient) || currentTemp < (prevTemp - TEMP_FALL_SURE_STEAMING)))
                    {
                        // A drop larger than TEMP_FALL_SURE_STEAMING acts at once. Smaller drops
                        // first need MISF_LID_OPEN_ACCEPTANCE repetitions.
                        if (misfLidOpenCount >= MISF_LID_OPEN_ACCEPTANCE || currentTemp < (prevTemp - TEMP_FALL_SURE_STEAMING))
                        {
                            if (steamTimer.IsStarted()) // cooling already completed + message already displayed !!
                            {
                                // clear - some time elapsed since cooling-completion detection
                                ClearDisplayedCommand();

                                // information of new cooling area
                                if (cookProcessData.CoolingBehaviour == Cooling.fast)
                                {
                                    infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingFast);
                                }
                                else
                                {
                                    infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingSlow);
                                }

                                state = DM_State.SteamingControl;
                                currentPowerLevel = 0;
                            }
                            else
                            {
                                // Without a running steam timer, the count is only reset here and
                                // no error bit is set.
                                misfLidOpenCount = 0;
                            }
                        }
                        else
                        {
                            misfLidOpenCount++;
                        }
                    }
                    else
                    {
                        misfLidOpenCount = 0;
                    }
                }
            }

            // valve close early (warning)
            if ((processedErrors & (int)Errorcodes.VALVE_EARLY) == 0)         // an alert for corresponding blocked situation was already given
            {
                // additional conditions
                if (currentTemp > boilLimitHigh && T_valveClose < boilLimitLow && upperTempLimit >= boilTemp + TEMP_OFFSET_VALVE_CLOSE_WARN && state != DM_State.Pause)
                {
                    // hint the user to open valve for quick release
                    detectedErrors |= (int)Errorcodes.VALVE_EARLY; // val 2048 leads to misconception with SAW cooling error
                    // due to pause states some last illegal situations are possible if we have paused / restarted errorneous open/close processes
                }
            }

            // clear misfunction count due to sensor decalibration effects
            if (state == DM_State.Heating || state == DM_State.LowPowerControl)
            {
                if (errorProcessingFlag)
                {
                    // clear the detected errors if normal power behavior is given and heating screen still displayed
                    int faults = detectedErrors & (int)Errorcodes.MASK_ERRORKIND;
                    // faults has the two lowest bits masked off by 0xfffc. Bit 0x4 is set by the
                    // no-heat-up code and by every stagnation code, and 0x12 reduces to 0x10 for
                    // the dry-start code.
                    if ((faults & (int)Errorcodes.GENERIC_STAGNATION) != 0) // no temperature increase after intent to heat-up
                    {
                        // The gradient must exceed twice GRAD_MISF_NO_GROWTH before the no-growth
                        // error is withdrawn.
                        if (currentGrad > GRAD_MISF_NO_GROWTH*2) // check double threshold due to sensor reaction
                        {
                            detectedErrors = 0;
                            errorProcessingFlag = false;
                            // reset max temperature to avoid valve close early or lid open
                            // ... due to following fast heating phase
                            maxT = currentTemp; // no previous reaction so far
                            NotifyErrorMessage(detectedErrors);
                        }
                    }
                    else if ((faults & (int)Errorcodes.DRY_START) != 0) // dry missing water or starting heat-up
                    {
                        // A negative count is the sentinel written by the dry-start check. It means the dry-start
                        // search has ended, so the error is dropped.
                        if (misfDryStartCount < 0) // search for a short temperature peak is completed
                        {
                            detectedErrors = 0;
                            errorProcessingFlag = false;
                            NotifyErrorMessage(detectedErrors);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the new errors, prepares informations to the upper level in order to display/save it.
        /// </summary>
        protected void ErrorHandler()
        {
            // error detection - detect new error
            if (detectedErrors != 0 && !errorProcessingFlag) // error not processed yet
            {
                errorProcessingFlag = true;
                // Bits already recorded in processedErrors are masked out, so an error
                // acknowledged once is not raised again. If every detected bit was already
                // processed, errToHandle is zero and the default branch clears the flag again.
                errToHandle = detectedErrors & ~(processedErrors);
                // The switch matches the whole remaining value, so 0x1000 and 0x800 get their
                // special handling only when they arrive alone. Any combination of bits falls to
                // the default branch and is passed upward unchanged.
                switch (errToHandle)
                {
                    // special error that can be completely handled here (immediate action, no prevention)
                    case (int)Errorcodes.LID_OPEN: // lid opening
                        // ORing with zero leaves processedErrors unchanged, so lid opening is
                        // never marked as processed and can be raised again on the next opening.
                        processedErrors |= 0;
                        // Clearing detectedErrors and the flag here keeps the lid event from being
                        // handled on every following sample while the pause is active.
                        detectedErrors = 0; // clear error event to prevent repeating
                        errToHandle = 0;
                        errorProcessingFlag = false;
                        infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.LidOpen, PLAY_SOUND, SHOW_BUTTON);
                        isOpening = true;
                        EnterPause();
                        break;

                    // special cases with no acknowledge request, error eliminates itself
                    case (int)Errorcodes.VALVE_EARLY: // valve close early }-special misfunction behaviour default 
                        errorProcessingFlag = false;
                        detectedErrors = 0; // clear error event to prevent repeating
                        // The flag keeps the warning alive after detectedErrors is cleared, until
                        // the clearance at the end of this method.
                        valveEarlyFlag = true; // already to indicate it clearly also after error clearance

                        // The valve hint replaces only a status message. Any other message that is
                        // pending stays in place.
                        if (infoMessage.MessageKind == UserMessageKind.Status)
                        {
                            // hint the user to open valve for quick release
                            infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.ValveEarly, PLAY_SOUND, SHOW_BUTTON);
                        }
                        // in case some other important message is present no modifications --> at least the clearly message should be displayed 
                        break;

                    // common errors errors that might need additional handling at higher levels (display, storage, ...)
                    default:
                        if (errToHandle == 0) // none has to be handled
                        {
                            errorProcessingFlag = false;
                        }
                        NotifyErrorMessage(errToHandle);
                        break;
                }
            }
            else
            {
                if (detectedErrors == 0 && errorProcessingFlag) // this is valid for misfunctions
                {
                    // reset events to prevent repending the error
                    errorProcessingFlag = false;
                    // Sending zero clears the stored error once the detector has cleared
                    // detectedErrors itself.
                    NotifyErrorMessage(0); // just for deleting the stored error and display possible message
                }
                else
                {
                    if (detectedErrors == 0)// regular process, in order to deliver latest display informations
                    {
                        // Zero is sent on every quiet sample so the display refreshes after one
                        // alert has been released.
                        NotifyErrorMessage(0); // just necessary for display refresh after releasing one alert using a previous one (like valve close early)
                    }
                }
            }

            // error clearance handling (repending error)----------------------------------
            if (valveEarlyFlag && state >= DM_State.PowerOffControl && currentGrad < 0)
            {
                // finally reset alert
                valveEarlyFlag = false;
                // Marking 0x800 as processed blocks the valve-early check above, so the warning
                // is given only once per process.
                processedErrors |= (int)Errorcodes.VALVE_EARLY; // do not repeat anymore

                // reset display informations within state
                infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.NoMessage); // important display informations have been in the meanwhile cleared
                // This also sets infoMessage to NoMessage, overwriting the assignment just above.
                ClearDisplayedCommand(); // reset all previous requests or eventual messages (that should not be valid anymore)
            }
        }
    }
}
