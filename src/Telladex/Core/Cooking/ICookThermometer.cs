/*
 * Declares the cooking phases and the interface through which cooking logic drives the thermometer
 * display: remaining time, phase, progress percentage, temperature, animations and Bluetooth
 * reception with a reconnect countdown. CookPhase members are numbered 0 to 3 in the order NONE,
 * HEATUP, COOK, COOL.
 */
using System;
using Telladex.Communication;

namespace Telladex.Core.Cooking
{

	public enum CookPhase
	{
		NONE, HEATUP, COOK,COOL
	}


    /// <summary>
    /// UI element is the cookthermometer
    /// </summary>
    public interface ICookThermometer
    {
        //time
        void TimeUpdate(CookSetup setup);

		void CurrentPhase(CookPhase phase);

        //progress
        void Progress(float percent);

        //temperature
        void CurrentTemperature(float temperature, bool anim = true);

        //Animation
        void StartHeatingAnimation();
        /// <summary>
        /// Takes the animation by path.
        /// </summary>
        void LoadAnimation(string path);
        void AnimationVisibility(bool visibility);

        //Bluetooth
        void BluetoothRSSI(BLEManager.BLE_RECEPTION reception);
        void BluetoothCountDownVisibility(bool visibility);
        /// <summary>
        /// The nullable parameter lets a caller pass no time at all.
        /// </summary>
        void BluetoothCountDownTime(int? seconds);
    }
}
