using System;

namespace DM_Control {
  /// <summary>
  /// Gas stove variant; the constructor overrides the base tuning values with gas-specific ones.
  /// </summary>
  internal class DM_Control_Gas : DM_Control {
    public DM_Control_Gas() {
      MY_STOVE_KIND = StoveKind.Gas;
      VARIANCE_RATIO = 1.1; // 1.0 is default ratio

      TIME_TURN_DOWN_TEMP_FALL = 30;
      TIME_TURN_ON_TEMP_RISE = 90;
      COEFF_GRAD_TEMP_OVERSHOOT_S_PCS = 20.0;
      COEFF_GRAD_TEMP_OVERSHOOT_B_PCS = 10.0;
      TEMP_OVERSHOOT_MAX = 4.0f;
      TEMP_OVERSHOOT_MIN = 1.0f;
      GRAD_DESTEAMING_OVER = 0.010;
      GRAD_DESTEAMING_OK = 0.050;
      MISF_HEAT_ACCEPTANCE = 30;
      GRAD_COOL_PASSIVE_MIN = -0.005;
      GRAD_COOL_PASSIVE_FORECAST = -0.030;
      COEFF_COOL_GRAD_BIG_PCS = 0.85;
      RATIO_MASS_GRAD = 15.0;
      CNT_TOO_LOW_LEVEL = 8;
      TIME_IGNORE_COOLING_FAST = 45;

      FACTOR_POWER_REDUCED = 0.3f;
      CNT_LEVEL_CHANGE_RESTART = -4;
      TEMP_OFFSET_BACK_TO_STOVE = 0.0f;

      FACTOR_OFFLINE_SAFETY = 1.4f;
      TIME_TOLERATED_OFFLINE_MIN = 20;
      TIME_TOLERATED_OFFLINE_MAX = 90;
      GRAD_COOLING_FAST = -0.050;
      GRAD_COOLING_MED = -0.030;
      GRAD_COOLING_X_SLOW = -0.010;
      FACTOR_POWER_LOW = 3.0f;
      FACTOR_POWER_MED = 1.5f;
      FACTOR_POWER_STEP = 3.0f;
      TEMP_TARGET_MIN = 60.0f;
      RATIO_GRAD_COOL_ON_OFF_STOVE = 1.2;
      TEMP_OVS_CORRECTION_VALVE_EARLY = 0.5f;

      MISF_LID_OPEN_ACCEPTANCE = 5;
      TEMP_FALL_SURE_STEAMING = 3.5f;
      TEMP_FALL_STEAMING = 1.5f;

      MASS_STOVE = 0.5f;
      TEMP_STOVE = 600.0f;
    }

    public override StoveSettings MyStoveSettings {
      get => myStoveSettings;
      set {
        // Settings for another stove kind are rejected with an exception instead of being applied.
        if (value.Stovekind == MY_STOVE_KIND) {
          myStoveSettings = value;
          // Gas always runs with exactly three power levels, whatever the settings say.
          if (myStoveSettings.PowerLevels != 3) {
            // Gas may be changed to Gas with three levels --> not recalculated
            myStoveSettings.PowerLevels = 3;
          }
          powerLevels = myStoveSettings.PowerLevels;
          // Recalculated on every accepted assignment, because the level thresholds depend on
          // powerLevels.
          CalculatePowerLevels();
        }
        else {
          throw new Exception("Wrong stove settings, not possible to continue");
        }
      }
    }

    protected override bool GetTurnOffDirectly(double remTime) {
      var ret = false; // assumption: cooking is not finished, we will heat up because temperature is too low or not steady
      // Turns off directly when the heat stored in the mass is predicted to outlast the remaining
      // time plus a margin. Example: RATIO_MASS_GRAD 15, meanHeatingGradient 0.05, powerFactor 1
      // gives 300 s.
      if (currentGrad > 0 &&
          RATIO_MASS_GRAD / meanHeatingGradient * powerFactor > remTime + TIME_COOLING_BIG_MARGIN) {
        ret = true;
      }

      // Low cooking temperatures and a zero reduce level always turn off directly, whatever the
      // gradient check gave.
      if (targetTemperature < TEMP_THRESHOLD_LOW_COOK)
        ret = true;
      if (GetReduceLevel() < 1)
        ret = true;
      return ret;
    }

    protected override int GetReduceLevel() {
      int retValue = 0;
      // FoodAmount is scaled by 0.01, which makes it behave as a percentage, then multiplied by
      // the volume factor and the pot size.
      var amount = (short) cookProcessData.FoodAmount * 0.01f *
                         cookProcessData.VolumeFactor *
                         (short) cookProcessData.Potsize;
      if (cookProcessData.CookTemp_C < TEMP_THRESHOLD_LOW_COOK) {
        retValue = 0;
      } else {
        switch (cookProcessData.Foodkind) {
          case FoodKind.pasty:
          case FoodKind.liquid:
            if (amount > FOOD_LIQUID_AMOUNT_BIG) {
              retValue = powerLevelLow;
            } else {
              retValue = 0;
            }

            break;
          case FoodKind.small_pieces:
            retValue = powerLevelLow; // Raster
            break;
          case FoodKind.big_pieces:
            var volumeFactor = 1.0f;
            // Each factor is capped at 2, and the product is then held between 0.5 and 2.
            volumeFactor *= Math.Min(amount / FOOD_BIG_AMOUNT_NEUTRAL, 2.0f);
            volumeFactor *= Math.Min(FOOD_BIG_VOLFACTOR_NEUTRAL / cookProcessData.VolumeFactor, 2.0f);
            volumeFactor = Math.Max(Math.Min(volumeFactor, 2.0f), 0.5f);

            // Factors below 0.8 give reduce level 0, which makes GetTurnOffDirectly return true.
            if (volumeFactor < 0.8f) {
              volumeFactor = 0;
            }

            // Example: powerLevelLow 1 with factor 1.4 rounds to 1; with factor 2 it gives 2.
            retValue = (int) Math.Round(powerLevelLow * volumeFactor);

            break;
        }
      }

      return retValue;
    }

    protected override void MisfunctionManager() {
      //Misfunction evaluation in Heating mode
      //----------------------------------------
      var localVariance = LSE_Temperature.GetVariance();

      if (state == DM_State.Heating) {
        if (currentTemp < T_start + TEMP_MISF_DETECT_THRESHOLD && currentGrad < GRAD_MISF_NO_GROWTH) {
          // The tolerance is scaled per food. Readings at or below TEMP_RANGE_MIN count half, so a
          // cold start takes twice as long to flag no heat-up.
          if (misfHeatCount >= MISF_HEAT_ACCEPTANCE * misfToleranceFood) {
            detectedErrors |= (int)Errorcodes.HEATING_NOT_ON;
            misfHeatCount = 0.0f;
          } else {
            if (currentTemp <= TEMP_RANGE_MIN) {
              misfHeatCount += 0.5f;
            } else {
              misfHeatCount += 1.0f;
            }
          }
        } else {
          misfHeatCount = 0.0f;
        }
      }

      //Misfunction evaluation in Heating and LowPowerControl Mode
      //-----------------------------------------

      if (time >= errorProcessingTimeout + ERROR_PROCESSING_TIMEOUT_THRESHOLD && state == DM_State.Heating) {
        //determine misftolerance in heating mode
        var misf_tolerance_coefficient = (int) Math.Abs(Math.Round(
                                           COEFF_GRAD_MISF_TOLERANCE / mainRampGrad));

        if (currentTemp > T_start + TEMP_MISF_DETECT_THRESHOLD && /* threshold */
            (currentGrad < GRAD_MISF_NO_GROWTH ||
             (currentGrad < GRAD_MISF_NOISY && localVariance > VAR_MISF_NOISY) ||
             (currentGrad < mainRampGrad / RATIO_GRAD_DRY_STITCHING))) {
          /* check stagnation depending on the region */
          if (currentTemp < boilLimitLow) {
            /* region liquid */
            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_LOW) {
              misfStagnationCount = 0f;
              // Records the detection time; in the liquid region counting then pauses for
              // TIME_RECOVER_AFTER_DRY.
              dryDetectionTime = (int) time;

              // The error code depends on the region and on whether a sieve is used; each pair
              // sets the same low bits.
              if (cookProcessData.UseSieve) detectedErrors |= (int)Errorcodes.TEMP_STAGN_BELOW_DRY;
              else detectedErrors |= (int)Errorcodes.TEMP_STAGN_BELOW_BURN;
            } else {
              if (time > dryDetectionTime + TIME_RECOVER_AFTER_DRY) misfStagnationCount += 1.0f;
            }
          } else if (currentTemp < boilLimitHigh) {
            /* region valve */
            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_VALVE + misf_tolerance_coefficient) {
              misfStagnationCount = 0f;
              dryDetectionTime = (int) time;

              if (cookProcessData.UseSieve) detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_DRY;
              else detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_BURN;
            } else {
              misfStagnationCount += 1.0f;
            }
          } else {
            /* region high temp */
            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_HIGH + misf_tolerance_coefficient) {
              misfStagnationCount = 0f;
              dryDetectionTime = (int) time;

              if (cookProcessData.UseSieve) detectedErrors |= (int)Errorcodes.TEMP_STAGN_ABOVE_DRY;
              else detectedErrors |= (int)Errorcodes.TEMP_STAGN_ABOVE_BURN;
            } else {
              misfStagnationCount += 1.0f; /* wait until a defined stagnation time limit has been exceeded */
            }
          }
        } else if (currentGrad > GRAD_MISF_UNCERTAIN_GROWTH) {
          misfStagnationCount = 0f;
        }
      }

      if (time >= errorProcessingTimeout + ERROR_PROCESSING_TIMEOUT_THRESHOLD &&
          state == DM_State.LowPowerControl) {
        //Wave check, see if wave will stop
        if (waveCnt > 2) {
          double coeff;
          switch (heatingMode) {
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

          // The crest-minus-height test is only made after more than two waves. The coefficient
          // sets how far below the crest the temperature may fall: 2 wave heights when pulsed, 15
          // when continuous, 200 when unknown.
          if (waveTempGain > 0.0 && waveHeight > 0.0 && currentTemp < crest.Temp - waveHeight * coeff) {
            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_SIMMER) {
              misfStagnationCount = 0.0f;
              dryDetectionTime = (int) time;
              if (cookProcessData.UseSieve) detectedErrors |= (int)Errorcodes.TEMP_STAGN_ABOVE_DRY;
              else detectedErrors |= (int)Errorcodes.TEMP_STAGN_ABOVE_BURN;
            } else {
              misfStagnationCount += 1.0f;
            }
          } else {
            misfStagnationCount = 0f;
          }
        }

        //Stagnation evaluation
        if (currentTemp > boilLimitLow && currentTemp < boilLimitHigh) {
          /* region valve */
          if (currentTemp > T_start + TEMP_MISF_DETECT_THRESHOLD && /* threshold */
              (currentGrad < GRAD_MISF_NO_GROWTH ||
               (currentGrad < GRAD_MISF_NOISY && localVariance > VAR_MISF_NOISY) ||
               (currentGrad < mainRampGrad / RATIO_GRAD_DRY_STITCHING))) {
            if (misfStagnationCount >= MISF_STAGNATION_ACCEPTANCE_VALVE_SIMMER) {
              //do not wait too long if we are close the valve and adaptation is strongly wrong
              misfStagnationCount = 0.0f;
              dryDetectionTime = (int) time;
              if (cookProcessData.UseSieve) detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_DRY;
              else detectedErrors |= (int)Errorcodes.TEMP_STAGN_VALVE_BURN;
            } else {
              // Away from the target, stagnation counts ten times faster than near it, where a
              // flat gradient is expected.
              if (currentTemp < targetTemperature - TEMP_TARGET_TOLERANCE ||
                  currentTemp > targetTemperature + TEMP_TARGET_TOLERANCE) {
                misfStagnationCount += 1.0f;
              } else {
                misfStagnationCount += 0.1f;
                //there might be a problem because of low power level choose if temp is around target and gradient is nearly zero
                // e.g. pulsed enters steamer phase
              }
            }
          } else {
            misfStagnationCount = 0f;
          }
        }
      }


      //Misfunction evaluation in all Power Modes
      //-----------------------------------------
      if (time >= errorProcessingTimeout + ERROR_PROCESSING_TIMEOUT_THRESHOLD && state < DM_State.Pause) {
        if (currentTemp < boilLimitHigh) {
          /* huge range where a temp fall may appear */
          if (currentTemp < maxT - TEMP_FALL_OPENING || misfLidOpenCount >= MISF_LID_OPEN_ACCEPTANCE)
            /* error so basic conditions are fulfilled */
            /* check if we have started steaming */
            if (steamTimer.IsStarted()) {
              /* we started steaming - however we don't want everyone to know it */
              ClearDisplayedCommand();

              if (cookProcessData.CoolingBehaviour == Cooling.fast) // fast
              {
                infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingFast);
              } else {
                infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingSlow);
              }


              state = DM_State.SteamingControl;
              currentPowerLevel = 0;
            } else {
              misfLidOpenCount = 0;
              // This assigns instead of ORing, so the lid-open code replaces any other pending
              // error bits.
              detectedErrors = (int)Errorcodes.LID_OPEN;
              tempBeforeOpening = currentTemp;
              gradientBeforeOpening = currentGrad;
            }

          else {
            /* no misfunction so save max temp. Rule 6 might be overruled by rule 7 - additional lid open test */
            if (currentTemp < prevTemp - TEMP_FALL_MAYBE_OPENING) misfLidOpenCount++;
            else misfLidOpenCount = 0;
          }
        } else {
          /* (upperTempLimit) critical area */
          /* control if we have fallen and steaming has started - rule 6/7 */
          var powerOffCase = false;
          // In power-off states the temperature is falling anyway, so steaming is judged from the
          // gradient against the mean cooling gradient, not from a single-step fall.
          if (state == DM_State.PowerOffEnter || state == DM_State.PowerOffTransient ||
              state == DM_State.PowerOffControl || state == DM_State.OffTheStove) {
            powerOffCase = true;
          }

          if ((!powerOffCase && currentTemp < prevTemp - TEMP_FALL_STEAMING) ||
              (powerOffCase && currentGrad < RATIO_GRAD_COOL_STEAM * meanCoolingGradient) ||
              currentTemp < prevTemp - TEMP_FALL_SURE_STEAMING) {
            /* possible opening/closing - do the final steaming test */
            if (misfLidOpenCount >= MISF_LID_OPEN_ACCEPTANCE || currentTemp < prevTemp - TEMP_FALL_SURE_STEAMING)
              /* error so basic conditions are fulfilled */
              /* check if we have started steaming */
              if (steamTimer.IsStarted()) {
                /* we started steaming - however we don't want everyone to know it */
                ClearDisplayedCommand();

                if (cookProcessData.CoolingBehaviour == Cooling.fast) // fast
                {
                  infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingFast);
                } else {
                  infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamingSlow);
                }

                state = DM_State.SteamingControl;
                currentPowerLevel = 0;
              } else {
                misfLidOpenCount = 0;
                tempBeforeOpening = currentTemp;
                gradientBeforeOpening = currentGrad;
                detectedErrors = (int)Errorcodes.LID_OPEN;
              } else misfLidOpenCount++;
          }
          else {
            misfLidOpenCount = 0; /* reset counter */
          }
        }
      }

      //Misfunction evaluation in Pause Mode
      //------------------------------------
      //check valve opening in pause mode (3720)
      if ((processedErrors & (int)Errorcodes.VALVE_EARLY) == 0) {
        // Reported only once: the 2048 check is skipped after processedErrors holds that bit.
        if (currentTemp > boilLimitHigh && T_valveClose < boilLimitLow &&
            /* too close for opening -> error */
            upperTempLimit >= boilTemp + TEMP_OFFSET_VALVE_CLOSE_WARN && state != DM_State.Pause) {
          detectedErrors |= (int)Errorcodes.VALVE_EARLY; /* if valve close temperature is too low, you have to expect, that an error appears because of
                                   * hot steam with a temperature of more than 130°C
                                   */
        }
      }

      //Misfunction processing
      //------------------------------------
      if ((state == DM_State.Heating) || (state == DM_State.LowPowerControl)) {
        if (errorProcessingFlag) {
          // The mask drops bits 0 and 1 before the buffered error is tested.
          var bufferedError = detectedErrors & (int)Errorcodes.MASK_ERRORKIND;
          if ((bufferedError & (int)Errorcodes.GENERIC_STAGNATION) != 0) {
            // A clear rise, twice the no-growth gradient, clears the no-heat-up error and notifies
            // code 0.
            if (currentGrad > GRAD_MISF_NO_GROWTH * 2) {
              detectedErrors = 0;
              errorProcessingFlag = false;
              NotifyErrorMessage(detectedErrors);
            }
          } else if ((bufferedError & (int)Errorcodes.DRY_START) != 0) {
            if (misfDryStartCount < 0.0f) {
              detectedErrors = 0;
              errorProcessingFlag = false;
              NotifyErrorMessage(detectedErrors);
            }
          }
        }
      }
    }
  }
}
