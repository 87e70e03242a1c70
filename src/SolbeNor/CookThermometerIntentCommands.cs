namespace SolbeNor
{
	/// <summary>
	/// Commands CookService sends for its ICookThermometer calls. CookActionIntentHandler reads
	/// them as CookActionIntentEnum, so each value is taken from there.
	/// </summary>
	public enum CookThermometerIntentCommands
	{
		TIME_UPDATE = (int)CookActionIntentEnum.TimeUpdate,
		CURRENT_PHASE = (int)CookActionIntentEnum.CurrentPhase,
		PROGRESS = (int)CookActionIntentEnum.Progress,
		CURRENT_TEMPERATURE = (int)CookActionIntentEnum.CurrentTemperature,
		START_HEATING_ANIM = (int)CookActionIntentEnum.StartHeatingAnimation,
		LOAD_ANIMATION = (int)CookActionIntentEnum.LoadAnimation,
		ANIMATION_VISIBILITY = (int)CookActionIntentEnum.AnimationVisibility,
		BLUETOOTH_RSSI = (int)CookActionIntentEnum.BluetoothRSSI,
		BLUETOOTH_COUNT_VISIBILITY = (int)CookActionIntentEnum.BluetoothCountDownVisibility,
		BLUETOOTH_COUNT_SECONDS = (int)CookActionIntentEnum.BluetoothCountDownTime
	}
}
