/*
 * Turns an Android Intent into a single call on a CookProcessFragment. The integer "CMD" extra
 * picks a CookActionIntentEnum command, and the positional extras PARAM_0, PARAM_1 and so on carry
 * its arguments. The type and meaning of each extra depend on the command. The handler keeps no
 * state of its own, so each intent is handled on its own. Commands the switch does not list fall
 * through to the default case and are ignored.
 */
using Android.Content;
using Android.Graphics;
using static Telladex.Communication.BLEManager;
using Telladex.Core.Cooking;
using System;
using System.Collections.Generic;

namespace SolbeNor
{
    public static class CookActionIntentHandler
    {
        /// <summary>
        /// The sender and this method must agree on the order and type of the extras for each
        /// command, because extras are read by position name only and a missing extra silently
        /// takes the default given here.
        /// </summary>
        public static void Handle (Intent i, CookProcessFragment cpf)    
        {
            CookActionIntentEnum action; 
            // -1 is the "no command" sentinel, so an intent without CMD, or with CMD set to -1,
            // returns before any UI call is made.
            int actionInt = i.GetIntExtra ("CMD", -1); 
            if (actionInt != -1) {
                // The cast accepts any other integer even when it matches no enum member; such a
                // value reaches the default case and does nothing.
                action = (CookActionIntentEnum)actionInt; 
            } else {
                return;
            }

            switch (action) {
            case CookActionIntentEnum.InstructionVisibility: 
                // A missing flag shows the instructions, since the default here is true; the other
                // visibility commands below use the same default.
                bool visible = i.GetBooleanExtra ("PARAM_0", true);   
                cpf.InstructionVisibility (visible); 
                break; 
            case CookActionIntentEnum.InstructionText: 
                // GetStringExtra yields null when PARAM_0 is absent, and that null is passed on to
                // the fragment unchanged; the same holds for every string extra below.
                string text = i.GetStringExtra ("PARAM_0"); 
                cpf.InstructionText (text); 
                break; 
            case CookActionIntentEnum.InstructionTextWithTrailingImage: 
                string text2 = i.GetStringExtra ("PARAM_0"); 
                string path = i.GetStringExtra ("PARAM_1"); 
                cpf.InstructionTextWithTrailingImage (text2, path); 
                break; 
            case CookActionIntentEnum.InstructionImage: 
                string path2 = i.GetStringExtra ("PARAM_0"); 
                cpf.InstructionImage (path2); 
                break; 
            case CookActionIntentEnum.ButtonVisibility: 
                bool visible2 = i.GetBooleanExtra ("PARAM_0", true); 
                cpf.ButtonVisibility(visible2); 
                break; 
            case CookActionIntentEnum.ButtonText: 
                string text3 = i.GetStringExtra ("PARAM_0"); 
                cpf.ButtonText(text3); 
                break; 
            case CookActionIntentEnum.ShowPopupSingleButton: 
                string message4 = i.GetStringExtra ("PARAM_0"); 
                string buttonText4 = i.GetStringExtra ("PARAM_1"); 
                // The popup id defaults to -1 when PARAM_2 is missing.
                int id4 = i.GetIntExtra ("PARAM_2", -1);
                // This three-argument ShowPopup ends with an int id, which sets it apart from the
                // two-button overload below, whose third argument is a string.
                cpf.ShowPopup (message4, buttonText4, id4); 
                break; 
            case CookActionIntentEnum.ShowPopupDoubleButton: 
                string message5 = i.GetStringExtra ("PARAM_0"); 
                string buttonLeftText5 = i.GetStringExtra ("PARAM_1"); 
                string buttonRightText5 = i.GetStringExtra ("PARAM_2");              
                cpf.ShowPopup (message5, buttonLeftText5, buttonRightText5); 
                break; 
            case CookActionIntentEnum.ShowPopupWithImage: 
                string message7 = i.GetStringExtra ("PARAM_0");
                string path7 = i.GetStringExtra ("PARAM_1"); 
                string buttonText7 = i.GetStringExtra ("PARAM_2");
                cpf.ShowPopupWithImage (message7, path7, buttonText7); 
                break; 
            case CookActionIntentEnum.ShowPopupWithActivityIndication: 
                string message8 = i.GetStringExtra ("PARAM_0");
                string buttonText8 = i.GetStringExtra ("PARAM_1"); 
                // Defaults to false: without the flag a tap outside the popup still closes it.
                bool sticky = i.GetBooleanExtra ("PARAM_2", false);
                cpf.ShowPopupWithActivityIndication (message8, buttonText8, sticky); 
                break;
            case CookActionIntentEnum.ShowPopupVolumeSlider:
                string message9 = i.GetStringExtra("PARAM_0");
                string buttonText9 = i.GetStringExtra("PARAM_1");
                cpf.ShowPopupVolumeSlider(message9, buttonText9);
                break;
            case CookActionIntentEnum.ShowPopupBLEDeviceRename:
                string title10 = i.GetStringExtra("PARAM_0");
                string message10 = i.GetStringExtra("PARAM_1");
                string buttonText10 = i.GetStringExtra("PARAM_2");
                string oldName10 = i.GetStringExtra("PARAM_3");
                // All four arguments are strings and are taken strictly by position, so a sender
                // that swaps title and message gets them swapped on screen.
                cpf.ShowPopupBLEDeviceRename(title10, message10, buttonText10, oldName10);
                break;
            case CookActionIntentEnum.ShowPopupBLEDevicePicker:
                string message11 = i.GetStringExtra("PARAM_0");
                string buttonText11 = i.GetStringExtra("PARAM_1");
                // The List constructor throws if PARAM_2 is absent, because the extra then comes
                // back null; the sender must always include the name list.
                List<string> names = new List<string>(i.GetStringArrayListExtra("PARAM_2"));
                // Without PARAM_3 the picker starts on index 0, the first name in the list.
                int initSelectedDevice = i.GetIntExtra("PARAM_3", 0);
                cpf.ShowPopupBLEDevicePicker(message11, buttonText11, names, initSelectedDevice);
                break;
            case CookActionIntentEnum.ShowPopupPotSizePicker:
                string message12 = i.GetStringExtra("PARAM_0");
                string buttonText12 = i.GetStringExtra("PARAM_1");
                // The pot size list follows the same rule as the device name list above: the
                // sender must include PARAM_2 or the List constructor throws.
                List<string> potSizes = new List<string>(i.GetStringArrayListExtra("PARAM_2"));
                int selectedItem = i.GetIntExtra("PARAM_3", 0);
                cpf.ShowPopupPotSizePicker(message12, buttonText12, potSizes, selectedItem);
                break;
            case CookActionIntentEnum.ShowCookProcessAfter:
                cpf.ShowCookProcessAfter();
                break; 
            case CookActionIntentEnum.DismissPopup: 
                cpf.DismissPopup();
                break; 
            case CookActionIntentEnum.CookEnd:
                cpf.CookEnd();
                break;
            case CookActionIntentEnum.CookFinish:
                cpf.CookFinish();
                break;
            case CookActionIntentEnum.CookAbort: 
                cpf.CookAbort();
                break;
            case CookActionIntentEnum.TimeUpdate: 
                // No extras are read here; the intent only signals that the time changed, and the
                // fragment gets the current setup from the Cook singleton.
                cpf.TimeUpdate(Cook.Instance.CookSetup);
                break; 
            case CookActionIntentEnum.CurrentPhase:
                // The phase travels as an int and is cast back to CookPhase, with 0 when PARAM_0
                // is absent.
                cpf.CurrentPhase((CookPhase)i.GetIntExtra("PARAM_0", 0));
                break;
            case CookActionIntentEnum.Progress:
                cpf.Progress(i.GetFloatExtra("PARAM_0", 0));
                break;
            case CookActionIntentEnum.CurrentTemperature:
                // The temperature defaults to 0 and the second flag to true when the extras are
                // missing.
                cpf.CurrentTemperature(i.GetFloatExtra("PARAM_0", 0), i.GetBooleanExtra("PARAM_1", true));
                break;
            case CookActionIntentEnum.StartHeatingAnimation:
                cpf.StartHeatingAnimation();
                break;
            case CookActionIntentEnum.LoadAnimation: 
                string path3 = i.GetStringExtra ("PARAM_0"); 
                cpf.LoadAnimation (path3); 
                break; 
            case CookActionIntentEnum.AnimationVisibility: 
                bool visible4 = i.GetBooleanExtra ("PARAM_0", true);
                cpf.AnimationVisibility (visible4); 
                break; 
            case CookActionIntentEnum.BluetoothRSSI: 
                // The reception level is sent as an int and cast back to BLE_RECEPTION, with 0 as
                // the fallback.
                BLE_RECEPTION recep = (BLE_RECEPTION)i.GetIntExtra ("PARAM_0", 0); 
                cpf.BluetoothRSSI (recep); 
                break; 
            case CookActionIntentEnum.BluetoothCountDownVisibility: 
                bool visible5 = i.GetBooleanExtra ("PARAM_0", true); 
                cpf.BluetoothCountDownVisibility (visible5); 
                break; 
            case CookActionIntentEnum.BluetoothCountDownTime: 
                // -1 is the "no time" default, so a missing PARAM_0 clears the countdown.
                int time = i.GetIntExtra ("PARAM_0", -1); 
                // Any negative value maps to null, not just -1: -5 passes null, while 30 passes
                // 30.
                if (time < 0) {
                    cpf.BluetoothCountDownTime (null); 
                } else {
                    cpf.BluetoothCountDownTime (time); 
                }
                break; 
            default:
                break;
            }
        }
    }
}
