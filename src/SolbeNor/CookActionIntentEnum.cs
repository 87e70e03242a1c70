/*
 * Names one intent for each void UI method of ICookInstruction and ICookThermometer. The two
 * ShowPopup overloads map to ShowPopupSingleButton and ShowPopupDoubleButton. Members are numbered
 * from 0 in declaration order, so inserting one shifts every later value.
 */
namespace SolbeNor
{
	public enum CookActionIntentEnum
	{
		InstructionVisibility,
		InstructionText,
		InstructionTextWithTrailingImage,
		InstructionImage,
		ButtonVisibility,
		ButtonText,
		PlaySound,
		Vibrate,
		ShowPopupSingleButton,
		ShowPopupDoubleButton,
		ShowPopupWithImage,
		ShowPopupWithActivityIndication,
        ShowPopupVolumeSlider,
        ShowPopupBLEDeviceRename,
        ShowPopupBLEDevicePicker,
        ShowPopupPotSizePicker,
		ShowCookProcessAfter,
		DismissPopup,
		CookEnd,
		CookFinish,
		CookAbort,

		TimeUpdate,
		CurrentPhase,
		Progress,
		CurrentTemperature,
        StartHeatingAnimation,
        LoadAnimation,
		AnimationVisibility,
        BluetoothRSSI,
        BluetoothCountDownVisibility,
        BluetoothCountDownTime
    }
}
