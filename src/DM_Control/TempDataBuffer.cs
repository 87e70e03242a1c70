/*
 * Singleton between incoming temperature readings and the controller. StoreNewTemperature buffers
 * each reading with seconds since the first one, rearms a five-second connection-loss timer and a
 * 500 ms one-shot timer. That one-shot feeds two LeastSquareEstimator instances: temperature, then
 * the slope of its gradient. Before the controller reports it started, readings go straight to
 * ControlLoopSupervision. Afterwards a periodic timer pushes the latest reading, or an
 * extrapolated value when the reading is older than 1.5 s. Start must run first, since it sets the
 * controller and creates the estimators.
 */
using System;
using System.Linq;
using System.Threading;

namespace DM_Control
{
    public sealed class TempDataBuffer
    {
        private static readonly TempDataBuffer _instance = new TempDataBuffer();

        // DO NOT CHANGE: the evaluation gradient requires a fix time progress reference
        private static readonly int NATIVE_SAMPLE_TIME = 1;
		/// <summary>
		/// Zero until Start copies the controller's sample time; timer periods below are 1000 times
		/// this value in milliseconds.
		/// </summary>
		private int CONTROLLER_SAMPLE_TIME;

        private static readonly int COM_LOSS_ALARM_DELAY = 5;
        /// <summary>
        /// One extrapolated value in a row still counts as real; the second clears realValue.
        /// </summary>
        private static readonly int MAX_TOLERANCE_OFFLINE_VALUES = 1;
        private static readonly int TIMER_EXECUTION_JITTER_TOLERANCE = 500;  // ms;
        private static readonly int VALUE_AGE_TOLERANCE_MS = 1500;			// [ms]
        private static readonly float GRADIENT_GROWTH_LIMITATION = 0.5f;

        private static System.Threading.Timer t_alarm;
        private static System.Threading.Timer t_controlLoop;
		private static System.Threading.Timer t_storeDelay;

        private double inBufferTimestamp;
        private double inBufferTemp;

        private int countOfflineValues;
        private bool isConnected;

        private double estimatorTemp;
		private double timestamp;

		// least square estimators for gradient and value estimation
		// start parameters for extrapolation 
		private LeastSquareEstimator tempEstimator;
		private LeastSquareEstimator gradEstimator;

		private DateTime startTime;
        private DateTime lastTime;
        private DateTime lastPush;
        private bool isStarted = false;
        private bool realValue;
        private bool controllerStarted = false;

        private object lockTimerExecution = new object();
        private object lockLSEAccess = new object();

        private DM_Control dmc;

        private float lastTemperature;

        private TempDataBuffer()
        {
            // All three timers are created with an infinite due time, so none fires until a Change
            // call arms it.
            t_alarm = new Timer(ConnectionLost, null, Timeout.Infinite, Timeout.Infinite);
			t_controlLoop = new Timer(PushNewTempValue, null, Timeout.Infinite, 1000 * CONTROLLER_SAMPLE_TIME);
			t_storeDelay = new Timer(StoreBufferedTemperature, null, Timeout.Infinite, Timeout.Infinite);
        }

        #region properties
        public static TempDataBuffer Instance
        {
            get { return _instance; }
        }

        public float LastTemperature
        {
            get { return lastTemperature; }
        }
        #endregion

        #region events
        public event TemperatureNotificationEventHandler TemperatureNotification;
        public event TemperatureNotificationEventHandler BLE_Notification;
        #endregion

        public void Start(DM_Control controller)
        {
            dmc = controller;
			CONTROLLER_SAMPLE_TIME = controller.SAMPLE_TIME;
            dmc.ControlStartedNotification += ControllerStartedHandler;

			// Both regress over 10 to 20 points; the gradient estimator receives the temperature
			// estimator's slope, and its larger ratio and noise count tolerate more scatter.
			tempEstimator = new LeastSquareEstimator(10, 20, 1.1, 3, NATIVE_SAMPLE_TIME);
			gradEstimator = new LeastSquareEstimator(10, 20, 100, 10, NATIVE_SAMPLE_TIME);
			isConnected = false;
            realValue = false;
            controllerStarted = false;

			countOfflineValues = 0;

            startTime = DateTime.Now;
            lastTime = DateTime.Now;
            lastPush = DateTime.Now;
        }

        public void Stop()
        {
            t_alarm.Change(Timeout.Infinite, Timeout.Infinite);
			t_controlLoop.Change(Timeout.Infinite, 1000 * CONTROLLER_SAMPLE_TIME);
			t_storeDelay.Change(Timeout.Infinite, Timeout.Infinite);

            isStarted = false;
            controllerStarted = false;
            
        }

        public void StoreNewTemperature(double newTemp)
        {
            lastTime = DateTime.Now;
            
            if (!isStarted)
            {
                isStarted = true;
                startTime = DateTime.Now;
                ResetAlarmTimer();
                lastTime = DateTime.Now;
            }

            this.inBufferTemp = newTemp;
            // Seconds since the first reading stored while isStarted was false, so the estimators'
            // time axis starts near zero.
            this.inBufferTimestamp = lastTime.Subtract(startTime).TotalSeconds;
            
            // Each reading rearms the 500 ms one-shot, so readings under 500 ms apart reach the
            // estimators only as the last of them.
            StartStorageDelay();
            ResetAlarmTimer();
            realValue = true;
            isConnected = true;
            countOfflineValues = 0;

            NotifyBLETemperature((float)newTemp);

            if (!controllerStarted)
            {
                // Before the controller has started, every reading goes straight to it, flagged
                // valid because it has just arrived.
                dmc.ControlLoopSupervision((float)newTemp, this.inBufferTimestamp, isConnected && realValue);
                NotifyTemperature((float)newTemp);
            }
			// Once the controller runs, if the loop has been silent for a sample period plus jitter,
			// push now and realign the timer to this reading.
			else if (lastTime.Subtract(lastPush).TotalMilliseconds > 1000 * CONTROLLER_SAMPLE_TIME + TIMER_EXECUTION_JITTER_TOLERANCE)
            {
				// With a 1 s sample time this runs when over 1500 ms passed since the last push;
				// restarting the timer puts the next tick one full period after this reading.
				PushNewTempValue(this);
				t_controlLoop.Change(1000 * CONTROLLER_SAMPLE_TIME, 1000 * CONTROLLER_SAMPLE_TIME);
            }
        }

        private void StoreBufferedTemperature(Object caller)
        {
            estimatorTemp = inBufferTemp;
            timestamp = this.inBufferTimestamp;
            lock (lockLSEAccess)
            {
                // The slope returned by the temperature estimator is fed to the gradient estimator
                // at the same time stamp; the lock keeps extrapolation from updating them
                // concurrently.
                gradEstimator.GetGrad(tempEstimator.GetGrad(estimatorTemp, timestamp, false), timestamp, false);
            }
        }

        private void ResetAlarmTimer()
        {
			t_alarm.Change(1000 * COM_LOSS_ALARM_DELAY, Timeout.Infinite);
        }

		private void StartStorageDelay()
		{
			t_storeDelay.Change(500, Timeout.Infinite);
		}
        

        private void PushNewTempValue(Object caller)
        {
			// Serializes timer ticks and the forced push from StoreNewTemperature.
			lock (lockTimerExecution)
			{
                // A call less than one period minus 500 ms after the last push is ignored (under
                // 500 ms for a 1 s period), so a forced push and a tick do not both run.
                DateTime currentTime = DateTime.Now;
				// prevents from doppel execution if same timestamp
				if (currentTime.Subtract(lastPush).TotalMilliseconds > 1000 * CONTROLLER_SAMPLE_TIME - TIMER_EXECUTION_JITTER_TOLERANCE)
				{
                    this.lastPush = currentTime;

                    // A reading at most 1500 ms old is used as is; older ones are replaced by
                    // extrapolation.
                    if (currentTime.Subtract(lastTime).TotalMilliseconds <= VALUE_AGE_TOLERANCE_MS)
                    {
                        this.lastTemperature = (float)inBufferTemp;

                        dmc.ControlLoopSupervision((float)inBufferTemp, this.inBufferTimestamp, isConnected && realValue);
                    }
                    else
                    {
                        // This must run before the call below, because it advances this.timestamp,
                        // which is then passed as the sample time.
                        float estimatedValue = (float)EstimateNewTemperature(currentTime);
                        this.lastTemperature = estimatedValue;

                        dmc.ControlLoopSupervision(estimatedValue, this.timestamp, isConnected & realValue);
                    }

                    // Subscribers get the value handed to the controller, raw or extrapolated,
                    // while BLE_Notification gets every raw reading.
                    NotifyTemperature(this.lastTemperature);
				}
			}
        }

        private void NotifyTemperature(float temperature)
        {
            if (TemperatureNotification != null)
            {
                TemperatureNotificationEventArgs tempNotify = new TemperatureNotificationEventArgs();
                tempNotify.Temperature = temperature;
                TemperatureNotification(this, tempNotify);
            }
        }

        private void NotifyBLETemperature(float temperature)
        {
            if (BLE_Notification != null)
            {
                TemperatureNotificationEventArgs tempNotify = new TemperatureNotificationEventArgs();
                tempNotify.Temperature = temperature;
                BLE_Notification(this, tempNotify);
            }
        }

		/// <summary>
		/// This function extrapolates by using Least square estimators for current temperature value
		/// and temperature gradient.
		/// </summary>
		private double EstimateNewTemperature(DateTime currentTime)
		{
			// ::aktuelle temperatur abschätzen
            double deltaTime = currentTime.Subtract(startTime).TotalSeconds - this.timestamp;

            // keep a copy for the controller step
            timestamp = currentTime.Subtract(startTime).TotalSeconds;

			double lastGradient = tempEstimator.GetLastEstimation();
			double lastGradientChange = gradEstimator.GetLastEstimation();
			// Half the gradient change is applied over the gap: gradient 0.2, change 0.01, gap 2 s
			// gives 0.21, then 90 + 0.21*2 = 90.42.
			double estimatedGradient = lastGradient + lastGradientChange * deltaTime * GRADIENT_GROWTH_LIMITATION;
			double estimatedTemp = estimatorTemp + estimatedGradient * deltaTime;

			// the evaluation interval is directly correlated to the sample time
			// and by so is the estimation loop counter
            lock (lockLSEAccess)
            {
                // Feeding the extrapolated point back means consecutive extrapolations build on
                // each other rather than on the last reading.
                tempEstimator.GetGrad(estimatedTemp, timestamp, false);
                gradEstimator.GetGrad(estimatedGradient, timestamp, false);
            }

            estimatorTemp = estimatedTemp;

			// StoreNewTemperature resets this count with each reading.
			countOfflineValues++;
			if (countOfflineValues > MAX_TOLERANCE_OFFLINE_VALUES)
			{
				realValue = false;
			}
			return Math.Round(estimatedTemp, 5);
		}

		/// <summary>
		/// Callback function for the connection lost alarm.
		/// </summary>
		/// <param name="sender">Timer state, not used.</param>
        private void ConnectionLost(Object sender)
        {
            isConnected = false;
        }

        private void ControllerStartedHandler(Object sender, EventArgs e)
        {
            controllerStarted = true;
			// The periodic push starts one full period after the controller reports it started.
			t_controlLoop.Change(1000 * CONTROLLER_SAMPLE_TIME, 1000 * CONTROLLER_SAMPLE_TIME);
        }
    }
}
