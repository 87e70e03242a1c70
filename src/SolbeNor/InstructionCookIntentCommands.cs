/*
 * Gives the instruction screen its commands as integers taken one for one from
 * CookActionIntentEnum. A value sent under this enum therefore arrives at the handler as the
 * matching CookActionIntentEnum member, even where the names differ.
 */
namespace SolbeNor
{
	/// <summary>
	/// Commands CookService sends for its ICookInstruction calls. CookActionIntentHandler reads
	/// them as CookActionIntentEnum, so each value is taken from there.
	/// </summary>
	public enum InstructionCookIntentCommands
	{
		/// <summary>
		/// Because every member is a cast of the handler's value, the two enums cannot drift apart.
		/// A new command first needs its CookActionIntentEnum member.
		/// </summary>
		INSTRUCTION_VISIBILITY = (int)CookActionIntentEnum.InstructionVisibility,
		TEXT = (int)CookActionIntentEnum.InstructionText,
		TEXT_WITH_TRAILING_IMAGE = (int)CookActionIntentEnum.InstructionTextWithTrailingImage,
		IMAGE = (int)CookActionIntentEnum.InstructionImage,
		BUTTON_VISIBILITY = (int)CookActionIntentEnum.ButtonVisibility,
		BUTTON_TEXT = (int)CookActionIntentEnum.ButtonText,
		/// <summary>
		/// Only the value crosses over; a member's name here need not match the handler's name.
		/// </summary>
		POP_UP = (int)CookActionIntentEnum.ShowPopupSingleButton,
		POP_UP_LEFT_RIGHT = (int)CookActionIntentEnum.ShowPopupDoubleButton,
		POP_UP_IMAGE = (int)CookActionIntentEnum.ShowPopupWithImage,
		POP_UP_ACTIVITY_INDICATION = (int)CookActionIntentEnum.ShowPopupWithActivityIndication,
		POP_UP_VOLUME_SLIDER = (int)CookActionIntentEnum.ShowPopupVolumeSlider,
		POP_UP_BLE_RENAME = (int)CookActionIntentEnum.ShowPopupBLEDeviceRename,
		POP_UP_BLE_DEVICE_PICKER = (int)CookActionIntentEnum.ShowPopupBLEDevicePicker,
		POP_UP_PAN_SIZE_PICKER = (int)CookActionIntentEnum.ShowPopupPotSizePicker,
		SHOW_COOK_PROCESS_AFTER = (int)CookActionIntentEnum.ShowCookProcessAfter,
		DISMISS_POPUP = (int)CookActionIntentEnum.DismissPopup,
		END = (int)CookActionIntentEnum.CookEnd,
		FINISH = (int)CookActionIntentEnum.CookFinish,
		ABORT = (int)CookActionIntentEnum.CookAbort
	}
}
