using System;

namespace DM_Control
{
    /// <summary>
    /// This calss implements the MMSE algorithm (minimum mean square error)
    /// to fit a straight line into the given sampled X-Y-data.
    /// </summary>
    public class LeastSquareEstimator
    {
		/// <summary>
		/// Counter of the created instances.
		/// </summary>
		private static int instanceIndex = 0;

		/// <summary>
		/// b holds intercept b[0] and gradient b[1] of the last fit.
		/// </summary>
		private double[] b = new double[] { 1.0, 1.0 };
		/// <summary>
		/// Residuals of the last fit; the new value's residual is appended to judge whether it
		/// raises the variance.
		/// </summary>
		private double[] e = new double[] { 0, 5 };
		private readonly int Y_VAL = 0, X_VAL = 1;

        private double[,] ringbuffer;
        private int ringFront;
		private int ringEnd;
        private int old_nPoints;
		private double oldVar;
		private int noiseCounter;

        private readonly int MAX_N_POINTS;
        private readonly double VARIANCE_RATIO;
        private readonly int NOISE_ACCEPTANCE;
		private readonly int MIN_N_POINTS;
		/// <summary>
		/// instance identifier for debug purpose
		/// </summary>
		private readonly int myInstanceIndex;

		#region ctor
		/// <summary>
		/// Constructor for the object.
		/// </summary>
		public LeastSquareEstimator(int minPoints, int maxPoints, 
									double varRatio, int noiseCnt, int sampleTime)
		{
			MIN_N_POINTS = minPoints;
			MAX_N_POINTS = maxPoints;
			VARIANCE_RATIO = varRatio;
			NOISE_ACCEPTANCE = noiseCnt;

			// Ring stores Y (value) in column 0 and X (time) in column 1.
			ringbuffer = new double[MAX_N_POINTS, 2];
			// Nonzero start avoids dividing by zero in the first variance ratio.
			oldVar = 0.001;
			noiseCounter = 0;
			ringFront = 0;
			ringEnd = 0;
			old_nPoints = 0;

			myInstanceIndex = instanceIndex;
			instanceIndex++;
		} 
		#endregion

		public double GetGrad(double newValue, double time, bool forceShort)
        {
            #region storage
            // The new sample is always stored, even when it is later judged as noise.
            ringbuffer[ringFront, Y_VAL] = newValue;
            ringbuffer[ringFront, X_VAL] = time;
			#endregion

			#region variance calculation
			//create new error buffer
			double[] bufNEW = new double[e.Length + 1];
			int cnt;

			for (cnt = 0; cnt < e.Length; cnt++)
			{
				bufNEW[cnt] = e[cnt];
			}

			// Residual of the new sample against the previous line b0 + t*b1.
			bufNEW[e.Length] = newValue - (b[0] + time * b[1]);

			// this line calculates the variance including the newest value
			double var = CalculateVariance(bufNEW);

			// A jump counts as noise when variance grows by more than VARIANCE_RATIO; forceShort
			// skips the test.
			if (forceShort || Math.Abs(var) > 1e-15 && (var / oldVar) > VARIANCE_RATIO)
			{// the newest value will increase the variance too much
				noiseCounter++;

				// Only after NOISE_ACCEPTANCE noisy samples in a row, or when forced, is the
				// window shortened to MIN_N_POINTS, so the fit follows a real trend change.
				if (noiseCounter >= NOISE_ACCEPTANCE || forceShort)
					if (this.old_nPoints > MIN_N_POINTS)
					{// there are already some values in the ringbuffer, but the new
					 // value may be an erronous one
						{// the ringbuffer consists of at least two sections, so check
							// if saturation mode is set.
							if (ringFront >= MIN_N_POINTS)
							{// so ringEnd has to be limitedin the front section only
								// Example: ringFront 15, MIN 10 gives ringEnd 6, a window of 10
								// samples 6..15.
								ringEnd = ringFront - (MIN_N_POINTS - 1);
							}
							else
							{// else the ring end has been moved to the end of the
								// ringbuffer, causing a forward section at the
								// ringbuffer start. So adjust the ringEnd if arrived
								// at the forward section.
								if (ringEnd > ringFront)
								{
									// Wrapped window: the start sits at the end of the buffer so
									// that MIN_N_POINTS samples remain including index
									// 0..ringFront.
									ringEnd = MAX_N_POINTS - (MIN_N_POINTS - 1 - ringFront);
								}
								else
								{// else do nothing because the history in the back
									// section has been too short, so simply keep the
									// ringbuffer primary in front direction.
									ringEnd = 0;
								}
							}
						}
						noiseCounter = 0;
					} // else not enough space for regression calculation in the ringbuffer
			}
			else
			{// value has not increased the variance, so it is valid
				noiseCounter = 0;
			}
			#endregion

			#region number of considered regression points
			int nPoints, i;
			int j = 0;
			// Window size includes the sample just written at ringFront.
			if (ringFront >= ringEnd)
			{// number of regression points can be calculated straightforward
				nPoints = ringFront - ringEnd + 1;
			}
			else
			{// number of regression points has to be calculated due to ringbuffer
				// end-condition (start has to be added).
				nPoints = MAX_N_POINTS - ringEnd + ringFront + 1;
			}

			double[] bufY = new double[nPoints];
			double[] bufX = new double[nPoints];
			for (; j < nPoints; j++)
			{
				bufY[j] = ringbuffer[(ringEnd + j) % MAX_N_POINTS, Y_VAL];
				bufX[j] = ringbuffer[(ringEnd + j) % MAX_N_POINTS, X_VAL];
			}

			// Evaluate ringbuffer state
			ringFront = (ringFront + 1) % MAX_N_POINTS;
			old_nPoints = nPoints;
			// Once full, the end advances with the front so the window slides at MAX_N_POINTS.
			if (nPoints >= MAX_N_POINTS)
			{// if ringbuffer is saturated, then increase the ringEnd pointer for tracking
				ringEnd = (ringEnd + 1) % MAX_N_POINTS;
			}
			#endregion

			// A line needs at least two points; before that the gradient reads as 0.
			if (nPoints >= 2)
			{// Calculate lin-fit
				CalculateLeastSquare(bufX, bufY);

				// history errors
				e = CalculateErrors(b, bufY, bufX);

				// store the variance for next iteration
				oldVar = CalculateVariance(e);

				// return the new gradient
				return b[1];
			}
			else
			{// number of available values insufficient for extrapolation
				return 0.0;
			}
        }

        /// <summary>
        /// Averages the last nElements stored values ending at the newest; slots not yet written
        /// read as 0.
        /// </summary>
        public double GetMean(int nElements)
        {
            if (nElements > MAX_N_POINTS)
            {   // it is not allowed to request more elements than storage size
                string message = string.Format("{0} exceeds the maximum upper bound of {1}.", nElements, MAX_N_POINTS);
                throw new ArgumentOutOfRangeException(message);
            }

			if (nElements == 0)
			{
				return 0.0;
			}

            // ringFront already points one past the newest sample.
            int start = ringFront - nElements;

            if (start < 0)
            {
                start = MAX_N_POINTS + start;
            }

            int j;
            double mean = 0.0;
            for (j = 0; j < nElements; j++)
            {
                mean += ringbuffer[(start + j) % MAX_N_POINTS, Y_VAL];
            }

            return mean / nElements;
        }

        public double GetBack_nElements(int countBack)
        {
            if (countBack >= MAX_N_POINTS)
            {   // it is not allowed to request more elements than storage size
                string message = string.Format("{0} exceeds the maximum upper bound of {1}.", countBack, MAX_N_POINTS - 1);
                throw new ArgumentOutOfRangeException(message);
            }

            // countBack 0 returns the newest stored value.
            int elementIndex = ringFront - countBack - 1;

            if (elementIndex < 0)
            {
                elementIndex = MAX_N_POINTS + elementIndex;
            }

            return ringbuffer[elementIndex, Y_VAL];
        }

		/// <summary>
		/// Returns the number of actual available points for 
		/// regression computation.
		/// </summary>
		public int GetNumOfRegressionPoints()
		{
			// Equal front and end are taken as a full buffer, returning MAX_N_POINTS, once a
			// sample is stored.
			if (ringFront > ringEnd || old_nPoints == 0)
				return ringFront - ringEnd;
			else
				return ringFront + MAX_N_POINTS - ringEnd;
		}

		/// <summary>
		/// Gets the last estimated gradient.
		/// </summary>
		public double GetLastEstimation()
		{
			return b[1];
		}

		/// <summary>
		/// Gets the variance of the last estimation.
		/// </summary>
		public double GetVariance()
		{
			return oldVar;
		}

		public double GetZeroIntercept()
		{
			return b[0];
		}

		// *********************************************************************
		// *********************************************************************
		// helpers
		/// <summary>
		/// Executes the least square algorithm to fit a straight line through
		/// the measurements.
		/// The result are the linear parameters, namely y-intercept and gradient
		/// of the straight line.
		/// </summary>
		/// <param name="xVal">Double vector of measured x-values (equidistant).</param>
		/// <param name="yVal">Double vector of measured y-values.</param>
		private void CalculateLeastSquare(double[] xVal, double[] yVal)
		{
			// Returned column holds intercept in row 0 and slope in row 1.
			double[,] matB = MatCalc.SolveLeastSquare(xVal, yVal);

			this.b[0] = matB[0, 0];
			this.b[1] = matB[1, 0];
		}

		/// <summary>
		/// This function calculates the error values of the measured values
		/// to the fitted line.
		/// </summary>
		private double[] CalculateErrors(double[] linParam, double[] yVal, double[] xVal)
		{
			if (linParam.Length != 2 || xVal.Length != yVal.Length)
			{
				throw new InvalidOperationException("Parameter mismatch");
			}
			double[] buffer = new double[xVal.Length];

			for (int i = 0; i < xVal.Length; i++)
			{
				buffer[i] = yVal[i] - (linParam[0] + linParam[1] * xVal[i]);
			}

			return buffer;
		}

		/// <summary>
		/// This function calculates the variance of the values given in the
		/// array.
		/// </summary>
		/// <param name="values">Values to take the variance of.</param>
		/// <returns>the variance</returns>
		private double CalculateVariance(double[] values)
		{
			double retVal = 0.0;
			double mean = 0.0;

			for (int i = 0; i < values.Length; i++)
			{
				mean += values[i];
			}
			mean /= values.Length;

			for (int i = 0; i < values.Length; i++)
			{
				retVal += Math.Pow(values[i] - mean, 2);
			}

			// Sample variance with n-1; a single value divides by zero.
			return retVal /= (values.Length - 1);
		}
		// **** endof helpers
		// *********************************************************************
		// *********************************************************************
	}
}
