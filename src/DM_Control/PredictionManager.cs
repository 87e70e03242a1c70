/*
 * Smooths a falling prediction. Until started, it holds a default stored one above the given value
 * and waits for a prediction at or below that default. From then on, each new prediction can only
 * lower the value by between MIN_STEP and MAX_STEP, never below zero. ResetPrediction and
 * ChangeDefaultPrediction restore the waiting state, and SetPredictionValue forces the started
 * state.
 */
using System;
using System.Linq;

namespace DM_Control
{
    public class PredictionManager
    {
        #region constants
        private readonly int MAX_STEP;
        private readonly int MIN_STEP;
        private int defaultPrediction;
        private readonly bool ENABLES_FAST_ENTER; 
        #endregion

        private int predictionValue;
        private bool started;

        #region ctor
        public PredictionManager(int maxStep, int minStep, int predictionDefault, bool fastEnter)
        {
            MAX_STEP = maxStep;
            MIN_STEP = minStep;
            defaultPrediction = predictionDefault + 1;
            ENABLES_FAST_ENTER = fastEnter;

            predictionValue = predictionDefault + 1;
            started = false;
        }
        #endregion

        public int NewPrediction(double newPredictedValue)
        {
            // The cast truncates toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
            return NewPrediction((int)newPredictedValue);
        }

        public int NewPrediction(int newPredictedValue)
        {
            int retVal = this.predictionValue;

            if (this.started)
            {
                // Clamps the step: with value 100, MAX_STEP 5 and MIN_STEP 1, a prediction of 90
                // gives 95 and one of 120 gives 99, so the result never rises.
                retVal = Math.Min(Math.Max(this.predictionValue - MAX_STEP, newPredictedValue),
                                  this.predictionValue - MIN_STEP);
            }
            else
            {
                // With default 60 stored as 61, a prediction of 61 starts the manager; larger ones
                // leave the value unchanged and keep it waiting.
                if (newPredictedValue <= this.defaultPrediction)
                {
                    if (ENABLES_FAST_ENTER)
                    {
                        retVal = Math.Max(0, newPredictedValue);
                    }
                    else
                    {
                        retVal = Math.Max(this.defaultPrediction - MAX_STEP, newPredictedValue);
                    }

                    this.started = true;
                }
            }

            retVal = Math.Max(retVal, 0);
            
            this.predictionValue = retVal;
            return retVal;
        }

        public int GetPrediction()
        {
            return this.predictionValue;
        }

		public void ResetPrediction()
		{
			// The stored default is already one above the given value, as after construction.
			this.predictionValue = this.defaultPrediction;
			this.started = false;
		}

        public bool IsStarted()
        {
            return this.started;
        }

        public void SetPredictionValue(int predVal)
        {
            this.predictionValue = predVal;
            this.started = true;
        }

        public int ChangeDefaultPrediction(int newDefault)
        {
            // Once started, the default is frozen and the call only reports the stored value,
            // which is already one above the given one.
            if (this.started)
            {
                return this.defaultPrediction;
            }
            else
            {
                this.defaultPrediction = newDefault + 1;
                ResetPrediction();
                return this.defaultPrediction;
            }
        }
    }
}
