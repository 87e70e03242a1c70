using System;
using System.Linq;

namespace DM_Control
{
    public class ParabolaFitter
    {
		/// <summary>
		/// Assumed vertex (end) temperatures and apertures differ by cooling method; the vertex
		/// stays clamped to 92..98 °C.
		/// </summary>
		private static readonly float VERT_TEMP_SLOW	= 98.0f;
		private static readonly float VERT_TEMP_FAST	= 97.5f;
		private static readonly double PARABOLA_APERTURE_SLOW	= 0.002;
		private static readonly double PARABOLA_APERTURE_FAST	= 0.01;
		private static readonly double FORECAST_FILTER_FACTOR	= 0.8;
		private static readonly double VERTEX_CORRECTION_FACTOR	= 0.1;
		private static readonly float VERTEX_MAX_TEMP			= 98.0f;
		private static readonly float VERTEX_MIN_TEMP			= 92.0f;
		private static readonly int NUM_OF_PREDICTIONS			= 10;
		/// <summary>
		/// Time of init.
		/// </summary>
		private static readonly int TIME_DEFAULT				= -10;

		// members
		private double[] a;
		private double vertTemp;
		private double[] nextValue;
		private bool firstExecution;
		private int sampleTime;
		private double meanForecast;
		private double prevTemp;
		private double default_a;
		private double best_a; 
        private double lastTime;


		// functions
		public ParabolaFitter(Cooling coolingMethod, int sampleT)
		{

			if (coolingMethod == Cooling.slow)
			{
				default_a = PARABOLA_APERTURE_SLOW;
				vertTemp = VERT_TEMP_SLOW;
			}
			else
			{
				default_a = PARABOLA_APERTURE_FAST;
				vertTemp = VERT_TEMP_FAST;
			}
			
			best_a = this.default_a;

			// Initialize the parabola parameters
			firstExecution = true;

			// Initialize with the given sample time in s (y-unit)
			this.sampleTime = sampleT;

			// Parabola apertute for predictions from 0.1xTPA .. 2xTPA
			a = new double[NUM_OF_PREDICTIONS];
			nextValue = new double[NUM_OF_PREDICTIONS];

			a[0] = PARABOLA_APERTURE_SLOW;
			// Example: (0.01-0.002)/9 ≈ 0.000889 spacing, giving ten apertures from 0.002 to 0.01.
			double x = (PARABOLA_APERTURE_FAST - PARABOLA_APERTURE_SLOW) / (NUM_OF_PREDICTIONS - 1);

			for (int i = 1; i < a.Length; i++)
			{
				a[i] = a[i - 1] + x;
			}

            this.lastTime = TIME_DEFAULT;
		}

		/// <summary>
		/// Calculates the next cooking time from given time-depended input temperature
		/// </summary>
		/// <param name="currTemp">current temperature [°C]</param>
		/// <param name="currTime">time, which has expired till now [s]</param>
		/// <returns>the remaining cooking time [s]</returns>
		public int CalculateCoolingTime(double currTemp, double currTime)
		{
            double t = 0;

            // A repeated timestamp returns the stored forecast without moving any state.
            if (currTime == this.lastTime)
				return GetLastForecast();

			this.lastTime = currTime;

			// correct the assumed peak temperature in case of exceeded assumption
			if (currTemp < vertTemp)
			{
				// Keeps currTemp above the vertex so the square root below stays defined.
				vertTemp = currTemp - 0.1;
			}

			if (this.firstExecution)
			{
				// Remaining time t from T = a*t² + vertex, i.e. t = sqrt((T - vertex)/a).
				t = Math.Sqrt((currTemp - vertTemp) / this.default_a);
				this.best_a = this.default_a;
			}
			else
			{
				//
				// find the best candidate
				//
				int i = 0, best = 0;
				double distance = 1000000;

				for (i = 0; i < NUM_OF_PREDICTIONS; i++)
				{
					// Picks the candidate whose previous one-step prediction came closest to the
					// measured value.
					if (Math.Abs(currTemp - this.nextValue[i]) < distance)
					{
						distance = Math.Abs(currTemp - this.nextValue[i]);
						best = i;
					}
				}

				// recalculate the apertures
				// use the best candidates aperture to calculate the new candidates centered around the best
				best_a = (best_a + a[best]) / 2;

				// New candidates span best_a/10 to 10*best_a in nine equal steps.
				a[0] = best_a / 10;

				double da = (best_a * 10 - best_a / 10) / (NUM_OF_PREDICTIONS - 1);

				for (int j = 1; j < NUM_OF_PREDICTIONS; j++)
				{
					a[j] = a[j - 1] + da;
				}

				t = Math.Sqrt((currTemp - vertTemp) / best_a);
			}

			// experimental _: calculate next temperatures phase shifted by SAMPLE_TIME on distance curve
			double[] m = new double[NUM_OF_PREDICTIONS];

			for (int i = 0; i < NUM_OF_PREDICTIONS; i++)
			{
				m[i] = Math.Sqrt((currTemp - vertTemp) / a[i]);
				// Each candidate predicts the temperature one sample time later on its own
				// parabola.
				this.nextValue[i] = Math.Pow(m[i] - this.sampleTime, 2) * a[i] + vertTemp;
			}


			// three point parabola fitting
			// calc inclination from previous values
			if (!this.firstExecution)
			{
				// Slope from the last two samples gives the vertex implied by the current
				// curvature.
				double m_c = (currTemp - this.prevTemp) / this.sampleTime;
				double xs = m_c / (2 * best_a);
				double tip = currTemp - Math.Pow(xs, 2) * best_a;

				if (tip > VERTEX_MAX_TEMP)
					tip = VERTEX_MAX_TEMP;
				else if (tip < VERTEX_MIN_TEMP)
					tip = VERTEX_MIN_TEMP;

				double dtip = tip - vertTemp;

				// Vertex moves only 10 % toward the implied tip per call.
				vertTemp += VERTEX_CORRECTION_FACTOR * dtip;
			}

			if (this.firstExecution)
			{
                this.meanForecast = t;
				this.firstExecution = false;
			}
			else
			{
				// Exponential smoothing: 80 % old forecast, 20 % new one.
				this.meanForecast = this.meanForecast * FORECAST_FILTER_FACTOR
														+ t * (1 - FORECAST_FILTER_FACTOR);
			}

			prevTemp = currTemp;

			return (int)meanForecast;
		}

        public int GetLastForecast()
        {
            return (int)meanForecast;
        }

		/// <summary>
		/// Forecasts the required cooking time for the given initial temperature.
		/// </summary>
		public int ForecastCoolingTime(double startTemp)
		{
			double time;

			// At or below the vertex no cooling time remains.
			if (startTemp <= vertTemp)
			{
				time = 0;
			}
			else
			{
				time = Math.Sqrt((startTemp - this.vertTemp) / this.default_a);
			}

			// Before the first calculation this also seeds the forecast returned by
			// GetLastForecast.
			if (this.firstExecution)
			{
                this.meanForecast = time;
			}
			return (int)time;
		}

		/// <summary>
		/// Gets whether the cooling has been started every.
		/// </summary>
		public bool IsStarted()
		{
			return !firstExecution;
		}
	}
}
