namespace DM_Control
{
	/// <summary>
	/// Klasse, die einen Datenpunkt (Zeit, Temperatur) spezifiziert.
	/// </summary>
	public class TemperaturePoint
	{
		/// <summary>
		/// Der Konstruktor setzt die temp und time auf 0
		/// </summary>
		public TemperaturePoint()
		{
			// Both fields start at zero, so an unset point reads as 0 °C at time 0.
			temp = 0.0;
			time = 0.0;
		}

		/// <summary>
		/// Der Konstruktor setzt temp und time auf die übergebenen Werte
		/// </summary>
		public TemperaturePoint(double temp, double time)
		{
			this.temp = temp;
			this.time = time;
		}

		/// <summary>
		/// property for the temperature in degrees Celsius.
		/// </summary>
		public double Temp
		{
			// Plain field access; the value is neither clamped nor unit-converted.
			get { return temp; }
			set { temp = value; }
		}

		/// <summary>
		/// Property for the Time of thig temperature point.
		/// </summary>
		public double Time
		{
			get { return time; }
			set { time = value; }
		}

		private double temp;
		private double time;

	}
}
