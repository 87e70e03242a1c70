/*
 * Tracks a temperature envelope and a smoothed gradient per instance. Setting PointIn resets the
 * entry, minimum, maximum and exit points to one sample. After that, newValues widens the minimum
 * or maximum and folds each gradient into a 0.8/0.2 low-pass average.
 */
namespace DM_Control
{
    public class PowerLevelInformation
    {
		private static readonly float LOWPASS_OLD = 0.8f;
		private static readonly float LOWPASS_NEW = 0.2f;

		private readonly int level;
		private TemperaturePoint pointIn;
		private TemperaturePoint pointOut;
		private TemperaturePoint pointMax;
		private TemperaturePoint pointMin;
		private double gradientAverage;
		private bool causedOvertemp;

		private static int instanceCounter = 0;


		public PowerLevelInformation()
		{
			// The shared counter is read before it is incremented, so instances are numbered 0, 1,
			// 2 in creation order.
			level = instanceCounter;
			pointIn = new TemperaturePoint();
			pointOut = new TemperaturePoint();
			pointMin = new TemperaturePoint();
			pointMax = new TemperaturePoint();
			gradientAverage = 0;
			causedOvertemp = false;
			instanceCounter++;
		}

		public double newValues(double grad, float temp, double time)
		{
			// At most one bound moves per sample; right after PointIn both equal the entry
			// temperature, so a higher first sample moves only the maximum.
			if (temp > pointMax.Temp)
			{
				this.pointMax.Temp = temp;
				this.pointMax.Time = time;
			}
			else if (temp < pointMin.Temp)
			{
				this.pointMin.Temp = temp;
				this.pointMin.Time = time;
			}

			return CalculateMeanGradient(grad);
		}

        private double CalculateMeanGradient(double grad)
        {
			// A zero average counts as empty, so the first gradient is taken as is; then 1.0
			// followed by 2.0 gives 1.0*0.8 + 2.0*0.2 = 1.2.
			if (gradientAverage == 0)
			{
				gradientAverage = grad;
            }
            else
            {
                gradientAverage = gradientAverage * LOWPASS_OLD + grad * LOWPASS_NEW;
			}
			return this.gradientAverage;
        }

        public double MeanGradient
		{
			get
			{
				return this.gradientAverage;
			}
			set
			{
				// Assigning does not overwrite the average; the value is filtered like any other
				// gradient.
				CalculateMeanGradient(value);
			}
		}

		public bool CausedOvertemp
		{
			get
			{
				return causedOvertemp;
			}
			set
			{
				this.causedOvertemp = value;
			}
		}

		public TemperaturePoint PointIn
		{
			get
			{
				return pointIn;
			}
			set
			{
				// Values are copied into the existing point objects (PointOut through its getter),
				// not stored by reference, so all four points start at one temperature and time.
				this.pointIn.Temp = value.Temp;
				this.pointMin.Temp = value.Temp;
				this.pointMax.Temp = value.Temp;
				this.PointOut.Temp = value.Temp;
				this.pointIn.Time = value.Time;
				this.pointMin.Time = value.Time;
				this.pointMax.Time = value.Time;
				this.PointOut.Time = value.Time;
			}
		}

		public TemperaturePoint PointMin
		{
			get
			{
				return pointMin;
			}
			set
			{
			}
		}

		public TemperaturePoint PointMax
		{
			get
			{
				return pointMax;
			}
			set
			{
			}
		}

		public TemperaturePoint PointOut
		{
			get
			{
				return pointOut;
			}
			set
			{
				this.pointOut = value;
				this.CausedOvertemp = false;
			}
		}
    }
}
