/*
 * Weights each temperature sample by how well that temperature cooks food and builds the weighted
 * cooking time, the cooling time, the time until overheating and the total cooking time from that
 * weight. It also decides when to tell the user to switch off, when to start steaming and when
 * cooking ends. The methods share the controller's fields: state, currentTemp, currentGrad,
 * coolGrad, the prediction timers (turnOffTimer, steamTimer, reduceTimer, steamTimeTimer),
 * powerLevelInfo and infoMessage, which holds the latest user message. GetCookWeight underlies
 * TimeManagement, GetWeightedCookTimeBetween and, through it, EstimateCoolTime. TurnOffManagement
 * calls SteamStartControl, and both may call GoToSteaming. EstimateCoolGrad sets the coolGrad
 * value that the cooling estimates read.
 */
using System;
using System.Linq;

namespace DM_Control
{
	/// <summary>
	/// This  class  contains the algorithm's methods used during the cooking process.
	/// </summary>
	public partial class DM_Control
	{
		/// <summary>
		/// Adds one sample of weighted cooking time: sampleInterval times the weight at
		/// currentTemp. In Pause the unweighted rest of the sample goes to notRelevantTime.
		/// Example: sampleInterval 5 and weight 0.4 add 2 to elapsedCookingTime and, while paused,
		/// 3 to notRelevantTime. A weight above 1 makes that rest negative.
		/// </summary>
		protected void TimeManagement()
		{
			double cookTime = sampleInterval * GetCookWeight(currentTemp);
			elapsedCookingTime += cookTime;
			if (state == DM_State.Pause)
			{
				notRelevantTime = notRelevantTime + sampleInterval - cookTime;
			}
		}

		/// <summary>
		/// Calculates cook weight (how long the temperature has to remain in a specific temperature until the food is cooked) of a given temperature.
		/// </summary>
		/// <param name="temp">The 
		/// temperature value.</param>
		protected double GetCookWeight(double temp)
		{
			double localGrad, cookweight;
			// Picks one of two piecewise-linear weight curves by whether target minus twice the
			// tolerance is above the low-cook threshold. Both curves give weight 1 inside target ±
			// tolerance. Both are continuous at every breakpoint, so the weight never jumps when
			// the temperature crosses a boundary.
			if (this.targetTemperature - 2.0f * TEMP_TARGET_TOLERANCE > TEMP_THRESHOLD_LOW_COOK)
			{
				// Slope of the normal curve, which rises from cookWeightFixed at
				// TEMP_COOK_WEIGHT_FIXED to 1 at the band bottom and keeps the same slope above
				// the band. Example: cookWeightFixed 0.5, fixed temperature 80, target 100 and
				// tolerance 2 give a slope of 0.5/18, so 89 degrees weighs 0.5 + 9·0.5/18 = 0.75.
				// This local hides the class field of the same name that ValveDetection uses.
				localGrad = (1.0 - cookWeightFixed) / (this.targetTemperature - TEMP_TARGET_TOLERANCE - TEMP_COOK_WEIGHT_FIXED);
				if (temp > this.targetTemperature + TEMP_TARGET_TOLERANCE)
					cookweight = 1.0 + localGrad * (temp - (this.targetTemperature + TEMP_TARGET_TOLERANCE));
				else
					if (temp > this.targetTemperature - TEMP_TARGET_TOLERANCE)
						cookweight = 1.0;
					else
						if (temp > TEMP_COOK_WEIGHT_FIXED)
							cookweight = cookWeightFixed + localGrad * (temp - TEMP_COOK_WEIGHT_FIXED);
						else
							if (temp > TEMP_COOK_WEIGHT_ZERO)
								cookweight = (cookWeightFixed * (temp - TEMP_COOK_WEIGHT_ZERO)) / (TEMP_COOK_WEIGHT_FIXED - TEMP_COOK_WEIGHT_ZERO);
							else
								cookweight = 0.0;
			}
			else
			{
				// Low-cook curve: above the band the weight grows by 1 for every
				// TEMP_STEP_COOK_WEIGHT_DOUBLE degrees. In the tolerance just below the band it
				// runs linearly from cookWeightFixed up to 1. Further down it falls linearly to 0
				// at TEMP_LOW_COOK_WEIGHT_ZERO.
				if (temp > this.targetTemperature + TEMP_TARGET_TOLERANCE)
					cookweight = 1 + (temp - (this.targetTemperature + TEMP_TARGET_TOLERANCE)) / TEMP_STEP_COOK_WEIGHT_DOUBLE;
				else
					if (temp > this.targetTemperature - TEMP_TARGET_TOLERANCE)
						cookweight = 1.0;
					else
						if (temp > this.targetTemperature - 2.0f * TEMP_TARGET_TOLERANCE)
							cookweight = cookWeightFixed + (1 - cookWeightFixed) * (temp - (this.targetTemperature - 2.0f * TEMP_TARGET_TOLERANCE)) / TEMP_TARGET_TOLERANCE;
						else
							if (temp > TEMP_LOW_COOK_WEIGHT_ZERO)
								cookweight = cookWeightFixed * (temp - TEMP_LOW_COOK_WEIGHT_ZERO) / (this.targetTemperature - 2.0f * TEMP_TARGET_TOLERANCE - TEMP_LOW_COOK_WEIGHT_ZERO);
							else
								cookweight = 0.0;
			}

			return cookweight;
		}

		/// <summary>
		/// Decides when the user must switch off the stove so that the heat left in the pot
		/// finishes the cooking.
		/// </summary>
		protected void TurnOffManagement(double remTime, double time2turnOff)
		{
			// Runs before CookingEnd unless the previous state was PowerOffControl, or runs before
			// Terminate once the remaining time has run out.
			if ((state < DM_State.CookingEnd && oldState != DM_State.PowerOffControl) ||
				(state < DM_State.Terminate && remTime <= 0.0))
			{
				// TIME_COOLING_DEFAULT is taken as a request to compute the turn-off time:
				// remaining time minus the weighted cooling time less a small margin, with that
				// deduction floored at 0. Example: remTime 600, cooling 200 and margin 30 give 600
				// − 170 = 430.
				if (time2turnOff == TIME_COOLING_DEFAULT)
				{
					time2turnOff = remTime - Math.Max(0.0, EstimateCoolTime(currentTemp, lowerTempLimit) - TIME_COOLING_SMALL_MARGIN);
				}

				// For low targets, when the pot is still below both the target and TEMP_COOK_START
				// and little time is left, nothing is deducted for cooling.
				if (targetTemperature < TEMP_COOK_START && currentTemp < TEMP_COOK_START &&
					currentTemp < targetTemperature && remTime < 3 * TIME_TOL_TURN_OFF_EARLY)
				{
					time2turnOff = remTime;
				}
				// The raw value goes through turnOffTimer, and the timer's returned prediction is
				// used from here on.
				time2turnOff = turnOffTimer.NewPrediction(time2turnOff);
				// Acts only once the prediction is inside the alert window or the timer has
				// already started, so a countdown that has begun keeps producing messages.
				if (time2turnOff <= alertTime ||
					turnOffTimer.IsStarted())
				{
					// Previous PREDICTION may have been deleted because 
					// a new low value of remTime was found. if!
					if (reduceTimer.IsStarted() &&
						reduceTimer.GetPrediction() < time2turnOff)
					{
						// An earlier reduceTimer prediction replaces the turn-off prediction, and
						// reduceTimer is then cleared so it is not applied again.
						turnOffTimer.SetPredictionValue(reduceTimer.GetPrediction());
						time2turnOff = turnOffTimer.GetPrediction();
						reduceTimer.ResetPrediction();
					}
					time2turnOff = RoundTo5sec(time2turnOff);

					// Less than half a sample left means the turn-off is due now.
					if (time2turnOff < SAMPLE_TIME / 2)
					{
						SteamStartControl(remTime);
						// With little time left or a steam countdown already running, power goes
						// off and steaming starts at once. The message depends on the chosen
						// cooling behaviour.
						if (remTime <= TIME_PRE_ALERT_LONG / 2 || steamTimer.IsStarted())
						{
							GetPowerLevelStep(ACTION_USER_OFF, true);

							GoToSteaming();
							// The default case covers fast cooling and any other value.
							switch (cookProcessData.CoolingBehaviour)
							{
								case Cooling.passive:
									infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.OffPassive, PLAY_SOUND, SHOW_BUTTON);
									break;
								case Cooling.slow:
									infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.OffSlow, PLAY_SOUND, SHOW_BUTTON);
									break;
								default:
									infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.OffFast, PLAY_SOUND, SHOW_BUTTON);
									break;
							}
						}
						else
						{
							// The tool must first cool down from stove, before steaming control
							state = DM_State.PowerOffEnter;
							// Closes the record of the current power level at this temperature and
							// time before the level is reset to 0, as GoToSteaming also does.
							powerLevelInfo[currentPowerLevel].PointOut = new TemperaturePoint(currentTemp, time);
							currentPowerLevel = 0;
							infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.TurnOff, PLAY_SOUND, SHOW_BUTTON);
						}
						turnOffTimer.ResetPrediction(); // To make sure the prediction is restarted
					}
					else
					{
						// Not due yet: the countdown in seconds is shown.
						infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.TurnOff_info, (int)time2turnOff);
					}
				}
				else
				{
					turnOffTimer.ResetPrediction(); // To make sure the prediction is restarted
				}
			}
		}

		/// <summary>
		/// Moves to SteamingEnter and saves the start time, gradient and temperature at the start
		/// of steaming. steamTimeTimer's old prediction is read before the timer is replaced.
		/// </summary>
		protected void GoToSteaming()
		{
			state = DM_State.SteamingEnter;
			powerLevelInfo[currentPowerLevel].PointOut = new TemperaturePoint(currentTemp, time);
			currentPowerLevel = 0;
			// The time is truncated to whole seconds.
			steamingStartTime = (int)time;
			gradientBeforeSteaming = currentGrad;
			tempBeforeSteaming = currentTemp;
			// Steaming lasts the longer of the previous steaming prediction and the prudent
			// cooling estimate for zero remaining time.
			int steamingTime = Math.Max(steamTimeTimer.GetPrediction(), TotCookTime_coolingSelection(0,true));
			// A new timer replaces the old one, so the earlier prediction state is dropped and
			// only steamingTime is carried over.
			steamTimeTimer= new PredictionManager(3*SAMPLE_TIME, 0, steamingTime+SAMPLE_TIME, true);
			steamTimeTimer.NewPrediction(steamingTime);

		}

		/// <summary>
		/// Leaves Pause, either restarting heating or going back to the state saved by EnterPause.
		/// </summary>
		protected void ExitPause()
		{
			T_start = currentTemp; //To make sure that if a ERROR.TEMP_GRADIENT malfunction case is detected in short time, the temperature slope at the end of the local prediction is not very high.
			maxT = currentTemp; //T_max is used to keep track of the highest temperature reached and right now it is reached and kept constant.
			// If the pot cooled below target during the pause, or the lid was opened, heating
			// restarts from Ready. Full power is used for normal targets and non-pasty food;
			// otherwise the reduced level is used.
			if (currentTemp < targetTemperature || wasOpened)
			{
				if (targetTemperature >= TEMP_THRESHOLD_LOW_COOK &&
					cookProcessData.Foodkind != FoodKind.pasty)
				{
					currentPowerLevel = powerLevels;
				}
				else
				{
					currentPowerLevel = powerLevelReduced;
				}
				infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.TurnOn, PLAY_SOUND, SHOW_BUTTON, currentPowerLevel);
				state = DM_State.Ready;
			}
			else
			{
				// Otherwise the state before the pause comes back, and the power message repeats
				// only if a power level is active.
				state = stateBeforePause;
				if (currentPowerLevel != 0)
					infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.TurnOn, PLAY_SOUND, SHOW_BUTTON, currentPowerLevel);
			}
			// Both flags are cleared on either path so that the next pause starts fresh.
			wasOpened = false;
			isOpening = false;

		}
		/// <summary>
		/// Saves the temperature and state that ExitPause needs, so the two calls must come in
		/// pairs. The lid message is shown without sound.
		/// </summary>
		protected void EnterPause()
		{
			T_pause = currentTemp;
			stateBeforePause = state;
			state = DM_State.Pause;
			ResetErrorCounters();
			infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.LidOpen, NO_SOUND, SHOW_BUTTON);
		}

		/// <summary>
		/// Predicts when steaming should start, feeds that prediction through steamTimer, and then
		/// either shows a countdown, starts steaming, or ends cooking without steaming when the pot
		/// is too cool to need it.
		/// </summary>
		protected void SteamStartControl(double remTime)
		{
			double coolingTime;
			double steamTemp, tt;

			Cooling coolBehaviour;
			// Below the low-cook threshold, cooling is always passive, whatever the user chose.
			if (currentTemp < TEMP_THRESHOLD_LOW_COOK)
				coolBehaviour = Cooling.passive;
			else
				coolBehaviour = coolingBehaviourUserSelection;

			switch (coolBehaviour)
			{
				case Cooling.passive:
					// Cooling time is counted only above TEMP_COOK_START and when the pot is
					// falling faster than half coolGrad on the stove, or when the food is liquid.
					// The divisions below require coolGrad to be negative.
					if (currentTemp > TEMP_COOK_START &&
						((state != DM_State.OffTheStove && currentGrad < coolGrad / 2.0) || cookProcessData.Foodkind == FoodKind.liquid))
					{
						if (currentTemp > targetTemperature - TEMP_TARGET_TOLERANCE)
						{
							// Time to fall from currentTemp to the band bottom at coolGrad, plus
							// the weighted time from the band bottom to TEMP_COOK_START at the
							// off-stove gradient. Example: currentTemp 105, band bottom 100 and
							// coolGrad −0.1 give 50 s for the first leg.
							coolingTime = (targetTemperature - TEMP_TARGET_TOLERANCE - currentTemp) / coolGrad + (TEMP_COOK_START - (targetTemperature - TEMP_TARGET_TOLERANCE)) / (coolGrad * RATIO_GRAD_COOL_ON_OFF_STOVE) * COEFF_COOL_TIME_WHEIGHT_PASSIVE;
						}
						else
						{
							// Already below the band, so only the leg from currentTemp down to
							// TEMP_COOK_START counts.
							coolingTime = (TEMP_COOK_START - currentTemp) / (coolGrad * RATIO_GRAD_COOL_ON_OFF_STOVE) * COEFF_COOL_TIME_WHEIGHT_PASSIVE;
						}
					}
					else
					{
						coolingTime = 0.0;
					}
					double timeMargin;
					if (targetTemperature < TEMP_THRESHOLD_LOW_COOK)
						timeMargin = 0.0;
					else
						timeMargin = TIME_COOLING_SMALL_MARGIN;

					// Seconds to wait before passive cooling should begin. Example: remTime 300,
					// margin 30 and coolingTime 120 give 210.
					tt = steamTimer.NewPrediction(Math.Floor(remTime + timeMargin - coolingTime));

					if (tt <= alertTime ||
						steamTimer.IsStarted())
					{
						tt = RoundTo5sec(tt);
						bool warmMsg = false;
						// After Terminate, with little time left and the pot already at or below
						// TEMP_COOK_START, the messages say the food is almost ready instead of
						// announcing cooling.
						if (state >= DM_State.Terminate && remTime <= TIME_PRE_ALERT_LONG &&
							currentTemp <= TEMP_COOK_START)
						{
							warmMsg = true;
						}
						if (remTime <= 0.0 || tt <= 0.0)
						{
							// Steaming is needed when the pot is above the valve-close
							// temperature, or above boilLimitLow while its temperature is changing
							// faster than GRAD_DESTEAMING_OVER.
							if (currentTemp > T_valveClose ||
								(currentTemp > boilLimitLow && Math.Abs(currentGrad) > GRAD_DESTEAMING_OVER))
							{
								GoToSteaming();
								if (warmMsg)
									infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.NoCooling, PLAY_SOUND, SHOW_BUTTON);
								else
									infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.CoolPassive, PLAY_SOUND, SHOW_BUTTON);
							}
							else
							{
								state = DM_State.CookingEnd;
								infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.NoCooling, PLAY_SOUND, SHOW_BUTTON);
							}
							steamTimer.ResetPrediction(); // To make sure the prediction is restarted
						}
						else
						{
							if (warmMsg)
								infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.WillBeReady_info, RoundTo5sec(Math.Min(remTime, tt)));
							else
								infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.CoolPassive_info, RoundTo5sec(Math.Min(remTime, tt)));
						}
					}
					else
					{
						steamTimer.ResetPrediction(); // To make sure the prediction is restarted
					}
					break;
				case Cooling.fast:
					// Fast cooling starts exactly when the remaining time runs out, so the
					// prediction is remTime itself.
					tt = steamTimer.NewPrediction(remTime);
					if (tt <= 0.0)
					{
						// Any one of the three conditions starts steaming. The last one is met by
						// any gradient magnitude above GRAD_DESTEAMING_OK, even at low
						// temperature.
						if (currentTemp > boilLimitHigh ||
							(currentTemp > boilLimitLow && Math.Abs(currentGrad) > GRAD_DESTEAMING_OVER) ||
							(currentTemp > T_valveClose || Math.Abs(currentGrad) > GRAD_DESTEAMING_OK))
						{
							GoToSteaming();
							infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamFast, PLAY_SOUND, SHOW_BUTTON);
						}
						else
						{
							state = DM_State.CookingEnd;
							infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.NoCooling, PLAY_SOUND, SHOW_BUTTON);
						}
						steamTimer.ResetPrediction(); // To make sure the prediction is restarted
					}
					else
					{
						if (tt <= alertTime ||
							steamTimer.IsStarted())
						{
							tt = RoundTo5sec(tt);
							infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamFast_info, (int)tt);
						}
						else
						{
							steamTimer.ResetPrediction(); // To make sure the prediction is restarted
						}
					}
					break;
				default:
					// When the pot is falling fast enough, the wait is the time to reach the
					// computed steam temperature, capped at remTime. Example: currentTemp 110,
					// steamTemp 104 and currentGrad −0.05 give 120 s.
					if (currentGrad < coolGrad / 2.0)
					{
						steamTemp = CalcSteamTemp(remTime, currentTemp, Math.Min(currentGrad, coolGrad));
						tt = steamTimer.NewPrediction(RoundTo5sec(Math.Min(remTime, (steamTemp - currentTemp) / currentGrad)));
					}
					else
					{
						// Otherwise the wait is remTime capped at one long pre-alert plus a
						// sample.
						tt = steamTimer.NewPrediction(Math.Min(remTime, TIME_PRE_ALERT_LONG + SAMPLE_TIME));
					}

					if (tt <= alertTime ||
						steamTimer.IsStarted())
					{
						tt = RoundTo5sec(tt);
						// Due when less than half a sample is left or the prediction is within one
						// sample.
						if (remTime <= SAMPLE_TIME / 2 || tt <= SAMPLE_TIME)
						{
							if (currentTemp > boilLimitHigh ||
								currentTemp > T_valveClose ||
								(currentTemp > boilLimitLow && Math.Abs(currentGrad) > GRAD_DESTEAMING_OVER))
							{
								GoToSteaming();
								infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamSlow, PLAY_SOUND, SHOW_BUTTON);
							}
							else
							{
								state = DM_State.CookingEnd;
								infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.NoCooling, PLAY_SOUND, SHOW_BUTTON);
							}
							steamTimer.ResetPrediction(); // To make sure the prediction is restarted
						}
						else
						{
							infoMessage = CreateOrdinaryMessageEventArgs(UserMessages.SteamSlow_info, (int)tt);
						}
					}
					else
					{
						steamTimer.ResetPrediction(); // To make sure the prediction is restarted
					}
					break;
			}
		}

		/// <summary>
		/// Finds the temperature at which to start steaming so that the weighted cooking left in
		/// the pot matches remTime. It returns TEMP_STEAM_START_ERROR unless the cooling gradient
		/// is negative.
		/// </summary>
		protected double CalcSteamTemp(double remTime, double currT, double coolGrad)
		{
			double sT;
			if (coolGrad < 0.0)
			{
				// Makes the gradient at least as steep as GRAD_COOL_PASSIVE_MIN.
				coolGrad = Math.Min(coolGrad, GRAD_COOL_PASSIVE_MIN);
				// a, b and L are the coefficients of a·sT² + b·sT + L = 0, which is solved for sT.
				double a = RATIO_GRAD_COOL_STEAM - 2.0f * COEFF_COOL_TIME_WHEIGHT_STEAM;
				double b = 4.0f * TEMP_COOK_START * COEFF_COOL_TIME_WHEIGHT_STEAM - 2.0f * TEMP_COOK_START * RATIO_GRAD_COOL_STEAM;
				double L, delta;
				if (currT > targetTemperature - TEMP_TARGET_TOLERANCE)
				{
					// L first holds the time to fall to the band bottom, and the constant term
					// then uses the time left after that leg.
					L = (targetTemperature - TEMP_TARGET_TOLERANCE - currT) / coolGrad;
					L = RATIO_GRAD_COOL_STEAM * (-Math.Pow(targetTemperature, 2.0) + 2.0f * targetTemperature * TEMP_TARGET_TOLERANCE + 2.0f * targetTemperature * TEMP_COOK_START - Math.Pow(TEMP_TARGET_TOLERANCE, 2.0) - 2.0f * TEMP_TARGET_TOLERANCE * TEMP_COOK_START) - 2.0 * Math.Pow(TEMP_COOK_START, 2.0) * COEFF_COOL_TIME_WHEIGHT_STEAM - 2.0 * coolGrad * RATIO_GRAD_COOL_STEAM * (targetTemperature - TEMP_TARGET_TOLERANCE - TEMP_COOK_START) * (remTime - L);
				}
				else
				{
					// Already below the band, so the constant term starts from currT and uses the
					// whole remTime.
					L = RATIO_GRAD_COOL_STEAM * currT * (2.0f * TEMP_COOK_START - currT) - 2.0f * COEFF_COOL_TIME_WHEIGHT_STEAM * Math.Pow(TEMP_COOK_START, 2.0) - 2.0 * coolGrad * RATIO_GRAD_COOL_STEAM * (targetTemperature - TEMP_TARGET_TOLERANCE - TEMP_COOK_START) * remTime;
				}
				// Without a positive discriminant there is no usable root, and 0 is returned as
				// the steam temperature.
				delta = Math.Pow(b, 2.0) - 4.0 * a * L;
				if (delta > 0.0)
				{
					sT = (1.0 / (2.0 * a)) * (-b + Math.Sqrt(delta));
				}
				else
				{
					sT = 0.0;
				}
				// A root above the band bottom is replaced by the linear formula, which holds
				// while cooling stays inside the band.
				if (sT > targetTemperature - TEMP_TARGET_TOLERANCE)
				{
					sT = (coolGrad * RATIO_GRAD_COOL_STEAM * remTime + RATIO_GRAD_COOL_STEAM * currT - COEFF_COOL_TIME_WHEIGHT_STEAM * TEMP_COOK_START) / (RATIO_GRAD_COOL_STEAM - COEFF_COOL_TIME_WHEIGHT_STEAM);
				}
			}
			else
			{
				return TEMP_STEAM_START_ERROR;
			}
			return sT;
		}

		/// <summary>
		/// Returns the seconds of weight-1 cooking gained while the temperature moves between two
		/// points. The points are ordered so that startT ≥ endT and the gradient is made
		/// non-positive, so every interval is treated as cooling.
		/// </summary>
		protected int GetWeightedCookTimeBetween(double startT, double endT, double gradient, int time)
		{
			double weightedCookTime = 0.0;
			double tim;
			if (startT < endT)
			{
				double TT = endT;
				endT = startT;
				startT = TT;
				if (gradient > 0)
					gradient = -gradient;
			}
			else
			{
				if (gradient > 0)
					gradient = -gradient;
			}

			// A non-zero time is used as the duration; otherwise the duration is drop over
			// gradient. Example: 110 to 90 at gradient 0.1 becomes −0.1, and the duration is (90 −
			// 110)/−0.1 = 200 s.
			if (time != 0)
				tim = time;
			else
			{
				if (gradient == 0.0)
					weightedCookTime = -1;
				tim = (endT - startT) / gradient;
			}
			// With equal temperatures the weight is constant, so it is simply multiplied by the
			// duration.
			if (startT == endT)
			{
				weightedCookTime = tim * GetCookWeight(startT);
			}
			if (weightedCookTime == 0.0)
			{
				double fixedWeightTemp;
				double zeroWeightTemp;
				// These breakpoints match the curve GetCookWeight uses for this target.
				if (this.targetTemperature - 2.0f * TEMP_TARGET_TOLERANCE < TEMP_THRESHOLD_LOW_COOK)
				{
					fixedWeightTemp = this.targetTemperature - 2.0f * TEMP_TARGET_TOLERANCE;
					zeroWeightTemp = TEMP_LOW_COOK_WEIGHT_ZERO;
				}
				else
				{
					fixedWeightTemp = TEMP_COOK_WEIGHT_FIXED;
					zeroWeightTemp = TEMP_COOK_WEIGHT_ZERO;
				}

				// Mean weight over the drop. Each piece counts by its share of the temperature
				// drop, band pieces count as 1, and sloped pieces use the trapezoid of the weights
				// at their ends. Example: target 100, tolerance 2, 101 to 97 with weight 0.9 at 97
				// gives 3/4 + (1/4)·0.95 = 0.9875.
				double coefficient = 0; //It is avpproach "time at nominal temperature".
				if (startT > this.targetTemperature + TEMP_TARGET_TOLERANCE)
				{
					if (endT < this.targetTemperature + TEMP_TARGET_TOLERANCE)
					{
						coefficient = (startT - (this.targetTemperature + TEMP_TARGET_TOLERANCE)) / (startT - endT) * ((1.0 + GetCookWeight(startT)) / 2.0);
						if (endT < this.targetTemperature - TEMP_TARGET_TOLERANCE)
						{
							coefficient += (2.0 * TEMP_TARGET_TOLERANCE) / (startT - endT);
							if (endT < fixedWeightTemp)
							{
								coefficient += ((this.targetTemperature - TEMP_TARGET_TOLERANCE - fixedWeightTemp) / (startT - endT)) * ((1.0 + cookWeightFixed) / 2.0);
								if (endT < zeroWeightTemp)
								{
									coefficient += ((fixedWeightTemp - zeroWeightTemp) / (startT - endT)) * (cookWeightFixed / 2.0);
								}
								else
								{
									coefficient += ((fixedWeightTemp - endT) / (startT - endT)) * ((cookWeightFixed + GetCookWeight(endT)) / 2.0);
								}
							}
							else
							{
								coefficient += ((this.targetTemperature - TEMP_TARGET_TOLERANCE - endT) / (startT - endT)) * ((1.0 + GetCookWeight(endT)) / 2.0);
							}
						}
						else
						{
							coefficient += ((this.targetTemperature + TEMP_TARGET_TOLERANCE - endT) / (startT - endT));
						}
					}
					else
					{
						coefficient = (GetCookWeight(startT) + GetCookWeight(endT)) / 2.0; // this trapezoidal integration of the weighting function between the 2 temperature points is based on heuristic. It could have other solution (if respect the monotony).
					}
				}
				else
				{
					if (startT > this.targetTemperature - TEMP_TARGET_TOLERANCE)
					{
						if (endT < this.targetTemperature - TEMP_TARGET_TOLERANCE)
						{
							coefficient = (startT - (this.targetTemperature - TEMP_TARGET_TOLERANCE)) / (startT - endT);
							if (endT < fixedWeightTemp)
							{
								coefficient += ((this.targetTemperature - TEMP_TARGET_TOLERANCE - fixedWeightTemp) / (startT - endT)) * ((1.0 + cookWeightFixed) / 2.0);
								if (endT < zeroWeightTemp)
								{
									coefficient += ((fixedWeightTemp - zeroWeightTemp) / (startT - endT)) * (cookWeightFixed / 2.0);
								}
								else
								{
									coefficient += ((fixedWeightTemp - endT) / (startT - endT)) * ((cookWeightFixed + GetCookWeight(endT)) / 2.0);
								}
							}
							else
							{
								coefficient += ((this.targetTemperature - TEMP_TARGET_TOLERANCE - endT) / (startT - endT)) * ((1.0 + GetCookWeight(endT)) / 2.0);
							}
						}
						else
						{
							// The whole interval lies inside the band.
							coefficient = 1.0;
						}
					}
					else
					{
						if (startT > fixedWeightTemp)
						{
							if (endT < fixedWeightTemp)
							{
								coefficient = ((startT - fixedWeightTemp) / (startT - endT)) * ((GetCookWeight(startT) + cookWeightFixed) / 2.0);
								if (endT < zeroWeightTemp)
								{
									coefficient += ((fixedWeightTemp - zeroWeightTemp) / (startT - endT)) * (cookWeightFixed / 2.0);
								}
								else
								{
									coefficient += ((fixedWeightTemp - endT) / (startT - endT)) * ((cookWeightFixed + GetCookWeight(endT)) / 2.0);
								}
							}
							else
							{
								coefficient = (GetCookWeight(startT) + GetCookWeight(endT)) / 2.0; // this trapezoidal integration of the weighting function between the 2 temperature points is based on heuristic. It could have other solution (if respect the monotony).
							}
						}
						else
						{
							if (startT > zeroWeightTemp)
							{
								if (endT < zeroWeightTemp)
								{
									coefficient = ((startT - zeroWeightTemp) / (startT - endT)) * (GetCookWeight(startT) / 2.0);
								}
								else
								{
									coefficient = (GetCookWeight(startT) + GetCookWeight(endT)) / 2.0; // this trapezoidal integration of the weighting function between the 2 temperature points is based on heuristic. It could have other solution (if respect the monotony).
								}
							}
							else
							{
								coefficient = 0.0;
							}
						}
					}
				}
				// Duration times mean weight, truncated to whole seconds on return. Example: 40 s
				// × 0.9875 gives 39.
				weightedCookTime = tim * coefficient; // coefficient is based on a linear aproximation.
			}
			return (int)weightedCookTime;
		}

		/// <summary>
		/// Predicts the seconds until the temperature passes upperTempLimit.
		/// TIME_TO_OVERHEAT_DEFAULT is kept when no case below applies, and 0 means overheating
		/// now.
		/// </summary>
		protected double EstimateTimeTillOverheat()
		{
			double maxTimeTillOverheat = TIME_TO_OVERHEAT_DEFAULT;
			if (heatingMode == Wave_HeatingMode.PulsedHeating)
			{
				if (waveDetectionCompleted && waveCnt >= 2)
				{
					// While a wave rises, linear extrapolation to the limit is used only if this
					// crest is projected above limit plus tolerance, or the pot is already past
					// the projected crest.
					if (waveState == Wave_State.Rise)
					{
						if (through1.Temp + waveHeight > upperTempLimit + TEMP_OVS_TOL_PULSED_HEAT ||
							currentTemp > through1.Temp + waveHeight)
						{
							maxTimeTillOverheat = (upperTempLimit - currentTemp) / currentGrad;
						}
					}
					else
					{
							if (waveTempGain>0)
							{
							// Falling phase: whole waves left until trough plus height would reach
							// the limit, times the wave length, plus one rise time, plus the time
							// to cool from here to trough plus gain.
							maxTimeTillOverheat = Math.Round((upperTempLimit - through1.Temp - waveHeight) / waveTempGain) * waveLength
													 + waveRiseTime + (currentTemp - (through1.Temp+waveTempGain)) / waveCoolGrad;
							}
					}

					// Handling false negative in the wave detection algorithm, which results in overheated food.
					if (crest.Temp >= TEMP_VALVE_LEAKING &&
						waveHeight < TEMP_WAVE_HEIGHT_UPPER_LIMIT)
					{
						maxTimeTillOverheat = TIME_PRE_ALERT_LONG - SAMPLE_TIME;
					}
				}
				else
				{
					// Waves not yet detected: 0 once the pot is above the lower of limit plus
					// tolerance and the absolute maximum and is still clearly rising. Between the
					// limit and limit plus tolerance, twice the linear time to limit plus
					// tolerance is used.
					if (currentTemp > Math.Min(upperTempLimit + TEMP_OVS_TOL_PULSED_HEAT,TEMP_MAX_ABSOLUTE))
					{
						if (currentGrad > 0 && LSE_Gradient.GetLastEstimation() >= GRADDERIV_TEMP_RISE_STOP)
						{
							maxTimeTillOverheat = 0.0;
						}
					}
					else
					{
						if (currentTemp > upperTempLimit)
						{
							maxTimeTillOverheat = (upperTempLimit + TEMP_OVS_TOL_PULSED_HEAT - currentTemp) / currentGrad * 2.0;
						}
					}
				}
			}
			else
			{
                double tempMarginTillOverheat=0.0;
                
                // Unknown heating gets the pulsed tolerance as extra margin. Low-cook limits also
                // subtract the simmer overshoot.
                if (heatingMode == Wave_HeatingMode.UnknownHeating)
                {
						tempMarginTillOverheat = TEMP_OVS_TOL_PULSED_HEAT;
				}
				
				double overheatMargin;
				if (upperTempLimit > TEMP_THRESHOLD_LOW_COOK)
				{
					overheatMargin = upperTempLimit + tempMarginTillOverheat - currentTemp;
				}
				else
				{
                    overheatMargin = upperTempLimit + tempMarginTillOverheat - currentTemp - TEMP_OVERSHOOT_LOW_COOK_SIMMER;
				}
				// With margin left and the pot rising, the time is extrapolated to upperTempLimit
				// itself, without the extra margin. With no margin left it is 0.
				if (overheatMargin > 0.0)
				{
					if (currentGrad > 0.0)
					{
						maxTimeTillOverheat = (upperTempLimit - currentTemp) / currentGrad;
					}
				}
				else
				{
					maxTimeTillOverheat = 0.0;
				}
			}
			return maxTimeTillOverheat;
		}

		/// <summary>
		/// Math.Round rounds halves to even, so 12.5 becomes 10 and 17.5 becomes 20. Negative
		/// inputs stay negative.
		/// </summary>
		protected int RoundTo5sec(double n)
		{
			return (int)(5.0 * Math.Round(n / 5.0));
		}
		/// <summary>
		/// Only values above minThreshold minutes are rounded to whole minutes. Example: 3690 s
		/// with threshold 5 gives 61.5 → 62 minutes, that is 3720. Below the threshold the seconds
		/// are just truncated.
		/// </summary>
		protected int RoundToWholeMinutes(double seconds, int minThreshold)
		{
			if (seconds > minThreshold*60)
			{
				seconds =  Math.Round(seconds / 60.0) * 60.0;
			}
			return (int)seconds;
		}
		/// <summary>
		/// Weighted cooking time gained while cooling from startT to the band bottom. Above steamT,
		/// fast and normal cooling add a steam segment with a steeper gradient, scaled by
		/// COEFF_WEIGHT_LIN_TO_PARABOLA. Each segment is truncated to whole seconds before scaling,
		/// and a start at or below the end temperature returns 0.
		/// </summary>
		protected double EstimateCoolTime( double startT , double steamT)
		{// used for the estimation when the tool turns off. 
            double endT;
			// endT is to compute a non-null time the cooling at passive grad takes, even when above that temperature the pan will be steamed.
			if (this.targetTemperature < TEMP_THRESHOLD_LOW_COOK)
				endT = this.targetTemperature - TEMP_TOLERANCE_LOWTEMP;
			else
				endT = Math.Min(boilTemp, this.targetTemperature - TEMP_TARGET_TOLERANCE);
			if (startT > steamT)
			{
				switch (cookProcessData.CoolingBehaviour)
                {
                    case Cooling.passive:
                        return GetWeightedCookTimeBetween(startT, endT, coolGrad, 0);//To include the power-off-transition time
                    case Cooling.fast:
                        return GetWeightedCookTimeBetween(startT, steamT, coolGrad, 0)+COEFF_WEIGHT_LIN_TO_PARABOLA*GetWeightedCookTimeBetween(steamT, endT, RATIO_GRAD_COOL_FAST_STEAM * coolGrad, 0);//To include the power-off-transition, time
				  default: // Normal
							return GetWeightedCookTimeBetween(startT, steamT, coolGrad, 0) + COEFF_WEIGHT_LIN_TO_PARABOLA * GetWeightedCookTimeBetween(steamT, endT, RATIO_GRAD_COOL_STEAM * coolGrad, 0);//To include the power-off-transition, time
                }
            }
            else if (startT > endT)
			{
				switch (cookProcessData.CoolingBehaviour)
                {
                    case Cooling.passive:
                        return GetWeightedCookTimeBetween(startT, endT, coolGrad, 0);//To include the power-off-transition time
                    case Cooling.fast:
                        return COEFF_WEIGHT_LIN_TO_PARABOLA*GetWeightedCookTimeBetween(startT, endT, RATIO_GRAD_COOL_FAST_STEAM * coolGrad, 0);
				  default: // Normal
							return COEFF_WEIGHT_LIN_TO_PARABOLA * GetWeightedCookTimeBetween(startT, endT, RATIO_GRAD_COOL_STEAM * coolGrad, 0);
                }
            }
            else
            {
                return 0.0;
            }
        }

		/// <summary>
		/// Sets coolGrad by priority: liquid or pasty food before any off phase uses the pot's
		/// quadratic in emptyPotSpace and returns at once. Detected pulsed waves in low power come
		/// next, then the measured mean after an off phase, then the current fall after heating,
		/// and last the passive forecast scaled by both factors.
		/// </summary>
		protected virtual void EstimateCoolGrad()
		{
			if (cookProcessData.Foodkind == FoodKind.liquid || cookProcessData.Foodkind == FoodKind.pasty)
			{
				if (!beenAtStateOff)
				{
					coolGrad = potAttributes.CoolCoeff.b0 + potAttributes.CoolCoeff.b1 * emptyPotSpace + potAttributes.CoolCoeff.b2 * emptyPotSpace * emptyPotSpace;
					return;
				}
			}
			if (state == DM_State.LowPowerControl &&
				heatingMode == Wave_HeatingMode.PulsedHeating &&
				waveDetectionCompleted)
			{
				coolGrad = waveCoolGrad * RATIO_GRAD_WAVE_COOL;
			}
			else
			{
				if (beenAtStateOff)
				{
					coolGrad = meanCoolingGradient;
				}
				else
				{
					if (currentGrad < GRAD_STILL_FALLING && state > DM_State.HeatingControl)
					{
						coolGrad = -currentGrad * coolGradCorrFactor * coolSpeedfactor;
					}
					else
					{
						if (!beenAtStateLow)
						{
							if (mainRampGrad > 0 && currentTemp>T_start+TEMP_THRESHOLD_START_HEAT)
							{
								coolGrad = -GRAD_COOL_PASSIVE_FORECAST * coolGradCorrFactor * coolSpeedfactor;
							}
							else
							{
								coolGrad = -GRAD_COOL_PASSIVE_FORECAST * coolGradCorrFactor * coolSpeedfactor ;
							}
						}
						else
						{
							if (state == DM_State.LowPowerControl)
							{
								// In low power after the low state, the running estimate is used
								// and scaled by coolSpeedfactor only while the temperature falls.
								coolGrad = coolGradEstimation;
								if (currentGrad < 0)
								{
									coolGrad *= coolSpeedfactor;
								}
							}
							else
							{
								coolGrad = -GRAD_COOL_PASSIVE_FORECAST * coolGradCorrFactor * coolSpeedfactor;
							}
						}
					}
				}
			}
		}

		

		/// <summary>
		/// Expected overshoot above target. Low-cook targets get a fixed amount by food kind.
		/// Otherwise it is proportional to grad with a food-kind coefficient and clamped between
		/// TEMP_OVERSHOOT_MIN and TEMP_OVERSHOOT_MAX.
		/// </summary>
		protected virtual float EstimateOvershoot(double grad)
		{
			double marginReduce = TEMP_MARGIN_REDUCE_DEFAULT;
			if (targetTemperature <= TEMP_THRESHOLD_LOW_COOK)
			{
				if (cookProcessData.Foodkind == FoodKind.big_pieces)
					marginReduce = TEMP_OVERSHOOT_LOW_COOK_BIG;
				else
					marginReduce = TEMP_OVERSHOOT_LOW_COOK_SMALL;
			}
			else
			{
				if (cookProcessData.Foodkind == FoodKind.big_pieces)
					marginReduce = grad * COEFF_GRAD_TEMP_OVERSHOOT_B_PCS;
				else
					marginReduce = grad * COEFF_GRAD_TEMP_OVERSHOOT_S_PCS;
				marginReduce = Math.Max(TEMP_OVERSHOOT_MIN, marginReduce);
				marginReduce = Math.Min(TEMP_OVERSHOOT_MAX, marginReduce);
			}

			return (float)marginReduce;
		}

		protected void GradientControl()
		{ 
			// Only above the valve-close temperature are samples fed into the current power
			// level's record, and its returned mean becomes meanHeatingGradient.
			if (currentTemp > T_valveClose)
			{
				meanHeatingGradient = powerLevelInfo[currentPowerLevel].newValues(currentGrad, currentTemp, time);
			}
		}

		/// <summary>
		/// Tracks T_valveClose. Below boilLimitLow, with few points, it follows the current
		/// temperature. Between the boil limits it moves to the temperature of each new lowest
		/// localGrad, as long as the main/local gradient ratio is high or points are few.
		/// </summary>
		protected void ValveDetection(int nPoints)
		{
			// The valve close temperature below the threshold should always be verified.
			if (currentTemp < boilLimitLow && nPoints <= MIN_N_POINTS)
			{
				T_valveClose = currentTemp;
			}
			if (currentTemp > boilLimitLow && currentTemp < boilLimitHigh)
			{
				if(((mainRampGrad/localGrad >RATIO_GRAD_MAIN_LOCAL_VALVE_CL  )|| nPoints <= MIN_N_POINTS))
				{
					if (localGrad < minGradient)
					{
						T_valveClose = currentTemp;
						minGradient = localGrad;
					}
				}
			}
		}
		/// <summary>
		/// Total time is the estimated heating time (only up to HeatingControl), plus remTime, plus
		/// the prudent cooling estimate, truncated to int.
		/// </summary>
		protected int TotCookTime_getTotalTime(double remTime)
		{
			int heatTime;
			if ( state<= DM_State.HeatingControl )
			{
				heatTime = TotCookTime_estimateHeating();
			}
			else
			{
				heatTime = 0;
			}
			int coolTime = TotCookTime_coolingSelection(remTime, true);

			return (int)(heatTime + remTime + coolTime);
		}

		/// <summary>
		/// Prudent cooling estimate: 0 at CookingEnd or Terminate. Low targets and the non-prudent
		/// flag fall back to the plain overload.
		/// </summary>
		private int TotCookTime_coolingSelection(double remTime, bool prudentEstimation)
		{
			if (prudentEstimation==false)
			{
				return TotCookTime_coolingSelection(remTime);
			}
			else if (state == DM_State.CookingEnd || state == DM_State.Terminate)			{
				return 0;
			}
			else 
			{
				if (targetTemperature - TEMP_TARGET_TOLERANCE < TEMP_COOK_START)
				{
					return TotCookTime_coolingSelection(remTime);
				}
				else
				{
					// Passive forecast scaled by the free share of the pot. Example: FoodAmount 60
					// with VolumeFactor 1 keeps 40 % of the forecast. FoodAmount is cast to int
					// before the multiplication.
					double  gradientOutOfStove = GRAD_COOL_PASSIVE_FORECAST * (100.0 - ( (int)cookProcessData.FoodAmount*cookProcessData.VolumeFactor ) ) / 100.0;
					gradientOutOfStove = Math.Max(gradientOutOfStove, coolGrad);

					// While still on the stove or paused, or while remTime exceeds 30 times
					// CookTime_min, cooling is assumed to start from a fixed temperature.
					if ( state<= DM_State.PowerOffControl || state== DM_State.Pause ||
						remTime > (cookProcessData.CookTime_min)*30.0f )
					{
						double staticCookTemp;
						// Early states and Pause start from the band bottom; later states start
						// from the higher of currentTemp and the band bottom.
						if (state <= DM_State.StopControl || state == DM_State.LowPowerTransientFromHeating || state== DM_State.Pause )
						{
							staticCookTemp = targetTemperature - TEMP_TARGET_TOLERANCE;
						}
						else
						{
							staticCookTemp = Math.Max(currentTemp, targetTemperature - TEMP_TARGET_TOLERANCE);
						}
						
						return TotCookTime_estimateCooling(staticCookTemp, gradientOutOfStove, remTime);
					}
					else
					{
						return TotCookTime_coolingSelection(remTime); //The prudentEstimation flag is not checked, because estimation of cooking time is already done in this case.
					}
				}
			}
		}

		/// <summary>
		/// Cooling time from the current state, 0 once cooking has ended.
		/// </summary>
		private int TotCookTime_coolingSelection(double remTime)
		{
			if (state == DM_State.CookingEnd)
			{
				return 0;
			}
			else if ( state== DM_State.Terminate)
			{
				return 0;
			}
			else
			{
				double gradientOutOfStove;
				int coolTime;
				if (targetTemperature - TEMP_TARGET_TOLERANCE > TEMP_COOK_START && state != DM_State.CookingEnd)
				{
					// Each later assignment overrides the earlier one, so a measured mean gradient
					// at the off-stove power level wins whenever it is non-zero.
					gradientOutOfStove = Math.Max(GRAD_COOL_PASSIVE_FORECAST, coolGrad);
					if (beenAtStateOff)
					{
						gradientOutOfStove = RATIO_GRAD_ONSTOVE_OFFSTOVE * coolGrad;
					}
					if (powerLevelInfo[powerLevelOffStove].MeanGradient != 0)
					{
						gradientOutOfStove = powerLevelInfo[powerLevelOffStove].MeanGradient;
					}
					// In power-off and steaming states cooling starts from currentTemp, using
					// coolGrad in PowerOffControl or steamingGradient while steaming. Other states
					// start from the band bottom.
					if (state == DM_State.PowerOffEnter ||
						state == DM_State.PowerOffTransient ||
						state == DM_State.PowerOffControl||
						state == DM_State.SteamingEnter||
						state == DM_State.SteamingControl||
						state == DM_State.WaitForPressureless||
						state == DM_State.CookingEnd ||
						state== DM_State.Terminate)
					{
						if (state == DM_State.PowerOffControl)
						{
							gradientOutOfStove = coolGrad;
						}
						else if (state == DM_State.SteamingControl||state == DM_State.WaitForPressureless)
						{
							gradientOutOfStove = steamingGradient;
						}
						coolTime = TotCookTime_estimateCooling(currentTemp, gradientOutOfStove, remTime);
					}
					else
					{
						coolTime = TotCookTime_estimateCooling(targetTemperature - TEMP_TARGET_TOLERANCE, gradientOutOfStove, remTime);
					}
				}
				else
				{
					// Low targets: cooling is counted only from steaming onward while the pot is
					// above the valve-close temperature, at the negative size of the current
					// gradient.
					if (state >= DM_State.SteamingEnter && state != DM_State.CookingEnd && state!= DM_State.Terminate)
					{
						if (currentTemp > T_valveClose)
						{
							coolTime = TotCookTime_estimateCooling(currentTemp, -Math.Abs(currentGrad), remTime);
						}
						else
						{
							coolTime = 0;
						}
					}
					else
					{
						coolTime = 0;
					}
				}
				return coolTime;
			}



		}
	}
}
