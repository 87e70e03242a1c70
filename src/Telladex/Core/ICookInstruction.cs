/*
 * Declares alert and button kinds in Telladex.Core, and in Telladex.Core.Cooking the interface
 * through which cooking logic drives the cook view. It covers instruction text and images, the
 * action button, sound, vibration, the popup variants, dismissing popups and the three ways a cook
 * ends. Two read-only flags report whether the app is in the foreground and whether the cook view
 * is shown. CurrentOutputAudioVolume is the only member that returns data to the caller.
 */
using System.Collections.Generic;
namespace Telladex.Core
{
    public enum AlertKind
    {
        INFO,
        INFO_ACTIVITY_INDICATION,
        ADVICE,
        TIP,
        TIP_CUSTOM_TITLE, SETUP, AUDIO_VOLUME
    }

    public enum AlertButtonKind
    {
        NONE,
        OK,
        CANCEL,
        NO_YES,
        CANCEL_OK,
        REVERT_OK
    }
}

namespace Telladex.Core.Cooking
{
    public interface ICookInstruction
    {
        //Visual
        void InstructionVisibility(bool visibility);
        void InstructionText(string text);
        void InstructionTextWithTrailingImage(string text, string path);
        void InstructionImage(string path);
        void ButtonVisibility(bool visible);
        void ButtonText(string text);

        //Global things
        bool IsAppInForeground { get; }
        bool IsCookViewVisible { get; }

        //Sound
        void PlaySound(string path);
        
        //Vibrieren
        void Vibrate();

        //popup
        void ShowPopup(string message, string buttonText, int id = -1);
        /// <summary>
        /// This overload shows two buttons. The single-button overload takes an optional int id
        /// that defaults to -1.
        /// </summary>
        void ShowPopup(string message, string buttonLeftText, string buttonRightText);
        void ShowPopupWithImage(string message, string path, string buttonText);
        /// <summary>
        /// sticky defaults to false.
        /// </summary>
        void ShowPopupWithActivityIndication(string message, string buttonText, bool sticky = false);
        void ShowPopupVolumeSlider(string message, string buttonText);
        void ShowPopupBLEDeviceRename(string title, string message, string buttonText, string oldName);
        /// <summary>
        /// The picker receives the names as a list together with an int preSelect.
        /// </summary>
        void ShowPopupBLEDevicePicker(string message, string buttonText, List<string> names, int preSelect);
        void ShowPopupPotSizePicker(string message, string buttonText, List<string> sizes, int preSelect);

        void ShowCookProcessAfter();
        void DismissPopup();

        //Control
        void CookEnd();
        /// <summary>
        /// CookEnd, CookFinish and CookAbort are separate members, so an implementation can react
        /// differently to each way a cook ends.
        /// </summary>
        void CookFinish();
        void CookAbort();
        /// <summary>
        /// Returns the output volume as a float.
        /// </summary>
        float CurrentOutputAudioVolume();
    }
}
