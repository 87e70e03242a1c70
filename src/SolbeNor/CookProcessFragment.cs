/*
 * Shows a running cook process on Android: a thermometer view, phase and time labels, an
 * instruction panel, an abort button and popups. The fragment implements ICookInstruction and
 * ICookThermometer so that the core controller (Cook.Instance) drives the screen through these
 * calls. User actions go back to the core through Cook.Instance.Notify* methods. The displayed
 * state is read from and written to PresentedCookItem.Instance.Setup.ControllerState, and OnResume
 * replays that state to rebuild the view. Service broadcasts arrive through the nested receiver,
 * which is registered in OnResume and unregistered in OnPause.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using static Telladex.Communication.BLEManager;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Core.I18n;
using Telladex.Helpers;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Generic;
using Stream = Android.Media.Stream;

namespace SolbeNor
{
    /// <summary>
    /// Acts as the UI side of the cook controller: most public members below are interface
    /// callbacks, and several of them touch views directly, so they rely on being called on the UI
    /// thread unless they post through RunOnUiThread themselves.
    /// </summary>
    public class CookProcessFragment : global::Android.Support.V4.App.Fragment, ICookInstruction, ICookThermometer
    {
        // variables for one running instance
        CookServiceReceiver _receiver;
        /// <summary>
        /// Holds the one popup this fragment currently owns; each Show* method dismisses a
        /// still-showing dialog before replacing this reference, so at most one is on screen from
        /// here.
        /// </summary>
        BaseDialogFragment _dialog;
        /// <summary>
        /// Limits LoadAnimation to a single delayed retry when the fragment is not yet added;
        /// OnResume resets it so each resume gets one retry again.
        /// </summary>
        bool _loadAnimationRetried = false;

        // UI controls
        private CookThermometerView _thermometer;
        private CookThermometerWebView _webview;
        private RelativeLayout _rlInstructionView;
        private TextView _tvCurrentPhaseText;
        private TextView _tvNextPhaseText;
        private TextView _tvNextPhaseTime;
        private TextView _tvAfterNextPhaseText;
        private TextView _tvAfterNextPhaseTime;
        private Button _btnInstruction;
        private ImageButton _btnAbort;
        private TextView _tvInstructionText;
        private ImageView _imgInstructionIcon;
        /// <summary>
        /// Remembered by CurrentPhase to detect a phase change, which is when ProgressDone is
        /// brought up to ProgressActive.
        /// </summary>
        private CookPhase _lastHandledPhase;
        ScrollView _scrollView;
        TextView _tvProcessOngoing;
        Button _btnProcessOngoing;
        /// <summary>
        /// Compared with Utils.CurrentOrientation in CurrentTemperature; while they differ, the
        /// temperature is set without animation and this field is updated.
        /// </summary>
        private Android.Content.Res.Orientation _lastOrientation;

        public CookProcessFragment()
        {
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Created once per fragment instance and reused by every OnResume/OnPause registration
            // pair.
            _receiver = new CookServiceReceiver(this);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.fragment_cook_process, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Views are looked up once here; all later callbacks assume these fields are set, so
            // they must not run before OnViewCreated.
            _thermometer = view.FindViewById<CookThermometerView>(Resource.Id.fragment_cook_process_general_thermometer);
            _thermometer.Click += CookThermometerClicked;
            _webview = view.FindViewById<SolbeNor.CookThermometerWebView>(Resource.Id.fragment_cook_process_webview_anim);
            _tvCurrentPhaseText = view.FindViewById<TextView>(Resource.Id.fragment_cook_process_thermometer_general_current_phase);
            _tvNextPhaseText = view.FindViewById<TextView>(Resource.Id.fragment_cook_process_thermometer_general_next_phase_text);
            _tvNextPhaseTime = view.FindViewById<TextView>(Resource.Id.fragment_cook_process_thermometer_general_next_phase_time);
            _tvAfterNextPhaseText = view.FindViewById<TextView>(Resource.Id.fragment_cook_process_thermometer_general_after_next_phase_text);
            _tvAfterNextPhaseTime = view.FindViewById<TextView>(Resource.Id.fragment_cook_process_thermometer_general_after_next_phase_time);
            _tvInstructionText = view.FindViewById<TextView>(Resource.Id.fragment_cook_process_general_instruction_text);
            _imgInstructionIcon = view.FindViewById<ImageView>(Resource.Id.fragment_cook_process_general_instruction_view_top_img);

            _rlInstructionView = view.FindViewById<RelativeLayout>(Resource.Id.fragment_cook_process_instruction_view);
            _rlInstructionView.Click += HandleInstructionViewClick;
            _btnInstruction = view.FindViewById<Button>(Resource.Id.fragment_cook_process_instruction_layout_btn);
            _btnInstruction.Click += HandleButtonOK;
            _btnInstruction.Text = new I18nString(Texts.General.OK, "OK");
            _btnAbort = view.FindViewById<ImageButton>(Resource.Id.fragment_cook_process_abort);
            _btnAbort.Click += HandleButtonAbort;

            _tvProcessOngoing = view.FindViewById<TextView>(Resource.Id.fragment_cook_process_ongoing_info);
            _btnProcessOngoing = view.FindViewById<Button>(Resource.Id.fragment_cook_process_ongoing_btn);
            _btnProcessOngoing.Click += ButtonProcessOngoingHandleClick;

            _scrollView = view.FindViewById<ScrollView>(Resource.Id.fragment_cook_process_scroll_view);

            // Subscribes and then calls the handler right away with the current state, so the
            // abort button and the blinking match the process before any event arrives; OnDestroy
            // removes the subscription.
            Cook.Instance.CookActive += HandleCookActive;
            HandleCookActive(null, Cook.Instance.CookProcessActive);

            // Removed again in OnDestroy, since the singleton outlives this fragment and would
            // otherwise keep calling into it.
            PresentedCookItem.Instance.PresentedCookItemSettingsChanged += PresentedCookItemSettingsChanged;

            // Reference comparison: a process is running for a setup other than the presented one,
            // so the process views are hidden and only an info text with a button to jump to the
            // running process is shown. OnResume returns early under the same condition, so the
            // hidden views are not refreshed.
            if (Cook.Instance.CookProcessActive && Cook.Instance.CookSetup != PresentedCookItem.Instance.Setup)
            {
                _scrollView.Visibility = ViewStates.Gone;

                _tvProcessOngoing.Visibility = ViewStates.Visible;
                _btnProcessOngoing.Visibility = ViewStates.Visible;
                _btnProcessOngoing.Text = new I18nString(Texts.General.Show, "Anzeigen");

                // A manual process gets a fixed message; a predefined one inserts the cook item
                // caption into the {0} placeholder.
                if (Cook.Instance.CookSetup.Kind == CookKind.MANUAL)
                {
                    _tvProcessOngoing.Text = new I18nString(Texts.General.Messages.ActiveCookProcessManual, "Es läuft bereits ein manueller Kochvorgang.");
                }
                else
                {
                    _tvProcessOngoing.Text = new I18nString(Texts.General.Messages.ActiveCookProcessPredefined, "Es läuft bereits ein Kochvorgang mit {0}.", Cook.Instance.CookSetup.CookItem.Caption);
                }
            }
        }
        /// <summary>
        /// The event argument is the changed setup, while CurrentPhase below reads the presented
        /// setup from PresentedCookItem.
        /// </summary>
        void PresentedCookItemSettingsChanged(object sender, CookSetup e)
        {
            // A settings change can alter the phase times and the target, so the heat-up estimate
            // (before cooking, as OnResume seeds it), the labels and the thermometer target are refreshed.
            if (!Cook.Instance.CookProcessActive && !((CookActivity)Activity).CookProcessFinished)
                e.ControllerState.CurrentHeatUpTime = e.HeatUpTime;
            CurrentPhase(PresentedCookItem.Instance.Setup.ControllerState.CurrentPhase);
            TargetTemperature(e.TargetTemperature);
        }
        void CookThermometerClicked(object sender, EventArgs e)
        {
            // toggle the instruction view; it is only shown if the current instruction is visible
            if (_rlInstructionView.Visibility == ViewStates.Gone)
            {
                if (PresentedCookItem.Instance.Setup.ControllerState.CurrentInstructionVisibility)
                {
                    _rlInstructionView.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                _rlInstructionView.Visibility = ViewStates.Gone;
            }
        }
        void ButtonProcessOngoingHandleClick(object sender, EventArgs e)
        {
            // ClearTop brings an existing CookActivity instance to the front instead of stacking a
            // new one; the two extras ask it to show the process and to load the item that is
            // being cooked.
            var intent = new Intent(Activity, typeof(CookActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.PutExtra(CookActivity.INTENT_SHOW_PROCESS, true);
            intent.PutExtra(CookActivity.INTENT_LOAD_CURRENT_COOKED_ITEM, true);
            Activity.StartActivity(intent);
        }
        void HandleInstructionViewClick(object sender, EventArgs e)
        {
            // A tap anywhere on the instruction panel is reported separately from the OK button,
            // which calls NotifyInstructionButtonPressed.
            Cook.Instance.NotifyInstructionTextPressed();
        }
        void HandleCookActive(object sender, bool e)
        {
            // UI is accessed by other threads here (BLE), runonuiThread has to be used.
            if (Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    // True means a process has started: the abort button appears and the current
                    // phase blinks; false hides the button and stops the blinking. When the
                    // fragment is detached (Activity null) the event is ignored.
                    if (e)
                    {
                        _btnAbort.Visibility = ViewStates.Visible; //Abortbutton
                        _thermometer.StartBlinkCurrentPhase();
                    }
                    else
                    {
                        _btnAbort.Visibility = ViewStates.Gone;
                        _thermometer.StopBlinkCurrentPhase();
                    }
                });
            }
        }
        void HandleButtonOK(object sender, EventArgs e)
        {
            Cook.Instance.NotifyInstructionButtonPressed();
        }
        void HandleButtonAbort(object sender, EventArgs e)
        {
            Cook.Instance.NotifyButtonAbortRequest();
        }
        public override void OnResume()
        {
            base.OnResume();

            // Allows LoadAnimation one fresh retry for this resume.
            _loadAnimationRetried = false;

            // Service broadcasts only reach this fragment between OnResume and OnPause; OnPause
            // unregisters the same receiver.
            LocalBroadcastManager.GetInstance(Activity).RegisterReceiver(_receiver, new IntentFilter(CookService.INTENT));

            // if a cooking process is active and the cooking item is not the presented item then show the ongoing process dialogue(intialized in OnViewCreated)
            if (Cook.Instance.CookProcessActive && Cook.Instance.CookSetup != PresentedCookItem.Instance.Setup)
                return;

            // The controller state is the store the core writes to while the screen may be away;
            // the rest of OnResume replays it onto the views.
            var presentedCookItemState = PresentedCookItem.Instance.Setup.ControllerState;

            if (Cook.Instance.CookProcessActive)
            {
                _thermometer.StartBlinkCurrentPhase();

                // The trailing icon path decides which text method is used; without one the text
                // is shown as plain HTML.
                if (string.IsNullOrWhiteSpace(presentedCookItemState.CurrentInstructionTextTrailingIconPath))
                {
                    InstructionText(presentedCookItemState.CurrentInstructionText);
                }
                else
                {
                    InstructionTextWithTrailingImage(presentedCookItemState.CurrentInstructionText, presentedCookItemState.CurrentInstructionTextTrailingIconPath);
                }

                InstructionVisibility(presentedCookItemState.CurrentInstructionVisibility);
                InstructionImage(presentedCookItemState.CurrentInstructionIconPath);
                ButtonVisibility(presentedCookItemState.CurrentInstructionButtonVisibility);
                // Below 40 degrees the heating animation is shown instead of a value; for example
                // 25 starts the animation, while 60 is set directly without animation.
                if (presentedCookItemState.CurrentTemperature < 40)
                {
                    StartHeatingAnimation();
                }
                else
                {
                    CurrentTemperature(presentedCookItemState.CurrentTemperature, false);
                }
            }
            else
            {
                // Before cooking starts, the start prompt and its icon are shown and also written
                // back into the controller state, so later resumes and the settings-changed
                // handler replay them; the heat-up estimate is seeded from the setup.
                if (!((CookActivity)Activity).CookProcessFinished)
                {
                    _tvInstructionText.Text = new I18nString(Texts.General.Messages.BeginCookInstruction, "Bitte blauen Knopf am Dampfkochtopf drücken.");
                    presentedCookItemState.CurrentInstructionText = _tvInstructionText.Text;
                    _imgInstructionIcon.SetImageDrawable(ResourceGen.GetDrawableByName(Telladex.Core.CommonConsts.Images.Settings.BUTTON_ON));
                    presentedCookItemState.CurrentInstructionIconPath = Telladex.Core.CommonConsts.Images.Settings.BUTTON_ON;
                    presentedCookItemState.CurrentHeatUpTime = PresentedCookItem.Instance.Setup.HeatUpTime;
                    CurrentTemperature(presentedCookItemState.CurrentTemperature, false);
                    presentedCookItemState.CurrentInstructionVisibility = true;
                    InstructionVisibility(true);
                }
                else
                {
                    // After the process has finished, the texts the core left in the state are
                    // replayed as they are.
                    if (string.IsNullOrWhiteSpace(presentedCookItemState.CurrentInstructionTextTrailingIconPath))
                    {
                        InstructionText(presentedCookItemState.CurrentInstructionText);
                    }
                    else
                    {
                        InstructionTextWithTrailingImage(presentedCookItemState.CurrentInstructionText, presentedCookItemState.CurrentInstructionTextTrailingIconPath);
                    }
                    InstructionVisibility(presentedCookItemState.CurrentInstructionVisibility); // afterCookProcess Texts are set after cookprocess is finished and InstructionVisibility=true in ControllerState to preserve the process
                    InstructionImage(presentedCookItemState.CurrentInstructionIconPath);
                }
            }

            // Invisible rather than Gone keeps the webview's space in the layout, which
            // LoadAnimation uses through AbsoluteHeight.
            _webview.Visibility = presentedCookItemState.AnimationVisibility ? ViewStates.Visible : ViewStates.Invisible;

            LoadAnimation(presentedCookItemState.AnimationPath); //Always load animation html even when not visiblle because it seems to solve a problem with black thermometer if activity goes to background

            _thermometer.CountDownVisibility = presentedCookItemState.BLECountDownVisibility;
            _thermometer.BLEReception = presentedCookItemState.BLEReception;
            _thermometer.CountDownSeconds = presentedCookItemState.BLECountDownSeconds;
            // Stored progress values are floats and are truncated to whole percent for the
            // thermometer, for example 49.8 becomes 49.
            _thermometer.PercentDone = (int)presentedCookItemState.ProgressDone;
            _thermometer.PercentActive = (int)presentedCookItemState.ProgressActive;
            TargetTemperature(PresentedCookItem.Instance.Setup.TargetTemperature);
            BluetoothRSSI(presentedCookItemState.BLEReception);

            CurrentPhase(presentedCookItemState.CurrentPhase); // has to be the last call to ensure labels are in the right state
        }
        public override void OnPause()
        {
            base.OnPause();
            // Pairs with the registration in OnResume; while paused, broadcasts are not delivered
            // here.
            LocalBroadcastManager.GetInstance(Activity).UnregisterReceiver(_receiver);
        }
        public override void OnDestroy()
        {
            // Each detach is null-checked because OnViewCreated may not have run for this
            // instance; the singleton events are always removed because they hold a reference to
            // this fragment.
            base.OnDestroy();
            if (_btnInstruction != null)
                _btnInstruction.Click -= HandleButtonOK;
            if (_btnAbort != null)
                _btnAbort.Click -= HandleButtonAbort;
            if (_rlInstructionView != null)
                _rlInstructionView.Click -= HandleInstructionViewClick;
            if (_btnProcessOngoing != null)
                _btnProcessOngoing.Click -= ButtonProcessOngoingHandleClick;

            if (_thermometer != null)
            {
                _thermometer.Click -= CookThermometerClicked;
                _thermometer.StopBlinkCurrentPhase();
            }

            PresentedCookItem.Instance.PresentedCookItemSettingsChanged -= PresentedCookItemSettingsChanged;

            Cook.Instance.CookActive -= HandleCookActive;
        }
        void CheckClosePreviousDialog(DialogFragment dialogFrag)
        {
            // If dialog is already visible close it should not deliver its result to core then
            if (dialogFrag != null && dialogFrag.Dialog != null && dialogFrag.Dialog.IsShowing)
            {
                dialogFrag.Dismiss();
            }
        }

        #region ICookInstruction

        /// <summary>
        /// False uses Invisible so the panel keeps its space. CookThermometerClicked only shows the
        /// panel again from Gone, so on a panel made Invisible here the first thermometer click
        /// sets it to Gone.
        /// </summary>
        public void InstructionVisibility(bool visibility)
        {
            if (visibility)
            {
                _rlInstructionView.Visibility = ViewStates.Visible;
            }
            else
            {
                _rlInstructionView.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// The text is parsed as HTML, so markup in instruction texts is rendered; null clears the
        /// view.
        /// </summary>
        public void InstructionText(string text)
        {
            if (text != null)
            {
                _tvInstructionText.TextFormatted = Html.FromHtml(text);
            }
            else
            {
                _tvInstructionText.Text = "";
            }
        }

        /// <summary>
        /// With a path, FormattedTextHelper builds the text with an image after it, sized from the
        /// view's current text size; a blank path falls back to plain HTML.
        /// </summary>
        public void InstructionTextWithTrailingImage(string text, string path)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                _tvInstructionText.TextFormatted = FormattedTextHelper.TextWithTrailingImg(text, _tvInstructionText.TextSize, path);
            }
            else
            {
                _tvInstructionText.TextFormatted = Html.FromHtml(text);
            }
        }

        /// <summary>
        /// The path is a drawable resource name resolved by ResourceGen; a blank path removes the
        /// icon with Gone.
        /// </summary>
        public void InstructionImage(string path)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                _imgInstructionIcon.Visibility = ViewStates.Visible;
                _imgInstructionIcon.SetImageDrawable(ResourceGen.GetDrawableByName(path));
            }
            else
            {
                _imgInstructionIcon.Visibility = ViewStates.Gone;
            }
        }

        public void ButtonVisibility(bool visible)
        {
            if (visible)
            {
                _btnInstruction.Visibility = ViewStates.Visible;
            }
            else
            {
                _btnInstruction.Visibility = ViewStates.Gone;
            }
        }

        public void ButtonText(string text)
        {
            _btnInstruction.Text = text;
        }

        public void PlaySound(string path)
        {
        }

        public void Vibrate()
        {
        }

        /// <summary>
        /// With an id other than -1, a TextDialogFragment still showing with the same id only gets
        /// its message updated; for example two calls with id 3 update one dialog, while calls with
        /// -1 always replace it. The first callback reports acceptance and the last reports
        /// closing.
        /// </summary>
        public void ShowPopup(string message, string buttonText, int id = -1)
        {
            if (id != -1 && _dialog != null && _dialog.Dialog != null &&
                   _dialog is TextDialogFragment && _dialog.Dialog.IsShowing && _dialog.ID == id)
            {
                (_dialog as TextDialogFragment).UpdateMessage(message);
            }
            else
            {
                CheckClosePreviousDialog(_dialog);

                _dialog = new TextDialogFragment(AlertKind.ADVICE, AlertButtonKind.OK, message, buttonText, null, null, () =>
                {
                    Cook.Instance.NotifyPopUpAccept();
                }, null, () =>
                {
                    Cook.Instance.NotifyPopUpClose();
                });
                _dialog.ID = id;
                // Every popup here is shown with the same fragment tag "TAG".
                _dialog.Show(Activity.FragmentManager, "TAG");
            }
        }

        /// <summary>
        /// The right text takes the slot the one-button overload uses for its button text and the
        /// left text the next slot; the middle callback reports the "no" choice.
        /// </summary>
        public void ShowPopup(string message, string buttonLeftText, string buttonRightText)
        {
            CheckClosePreviousDialog(_dialog);

            _dialog = new TextDialogFragment(AlertKind.ADVICE, AlertButtonKind.OK, message, buttonRightText, buttonLeftText, null, () =>
            {
                Cook.Instance.NotifyPopUpAccept();
            }, () =>
            {
                Cook.Instance.NotifyPopUpNo();
            }, () =>
            {
                Cook.Instance.NotifyPopUpClose();
            });
            // An id of -1 means the in-place update in the first ShowPopup never matches this
            // dialog.
            _dialog.ID = -1;
            _dialog.Show(Activity.FragmentManager, "TAG");
        }

        /// <summary>
        /// Same single-button dialog as ShowPopup, with the image path passed as the last argument.
        /// </summary>
        public void ShowPopupWithImage(string message, string path, string buttonText)
        {
            CheckClosePreviousDialog(_dialog);

            _dialog = new TextDialogFragment(AlertKind.ADVICE, AlertButtonKind.OK, message, buttonText, null, null, () =>
            {
                Cook.Instance.NotifyPopUpAccept();
            }, null, () =>
            {
                Cook.Instance.NotifyPopUpClose();
            }, path);
            _dialog.ID = -1;
            _dialog.Show(Activity.FragmentManager, "TAG");
        }

        /// <summary>
        /// Uses the activity-indication alert kind; sticky stops the dialog from closing on a touch
        /// outside it.
        /// </summary>
        public void ShowPopupWithActivityIndication(string message, string buttonText, bool sticky = false)
        {
            CheckClosePreviousDialog(_dialog);

            _dialog = new TextDialogFragment(AlertKind.INFO_ACTIVITY_INDICATION, AlertButtonKind.OK, message, buttonText, null, null, () =>
            {
                Cook.Instance.NotifyPopUpAccept();
            }, null, () =>
            {
                Cook.Instance.NotifyPopUpClose();
            });

            if (sticky)
            {
                _dialog.DisableOutSideDismiss();
            }

            _dialog.ID = -1;
            _dialog.Show(Activity.FragmentManager, "TAG");
        }

        /// <summary>
        /// Shows the notification stream volume as a 0..100 slider and writes the chosen value back
        /// to the AudioManager.
        /// </summary>
        public void ShowPopupVolumeSlider(string message, string buttonText)
        {
            AudioManager am = (AudioManager)Activity.GetSystemService(Context.AudioService);
            // Converts the notification stream volume to a 0..100 percent for the slider. For example,
            // level 7 of max 15 gives (7/15)*100 = 46.6, truncated to 46.
            int current = (int)((((float)am.GetStreamVolume(Stream.Notification)) / am.GetStreamMaxVolume(Stream.Notification)) * 100);
            CheckClosePreviousDialog(_dialog);

            // The slider runs from 0 to 100 with a "%" unit and starts at the current volume
            // percent.
            _dialog = new SliderDialogFragment(AlertKind.AUDIO_VOLUME, AlertButtonKind.OK, current, "%", 0, 100, message, buttonText, null, null, null, null, () =>
            {
                Cook.Instance.NotifyPopUpClose();
            }, (num) =>
            {
                if (current != num)
                {
                    am.SetStreamVolume(Stream.Notification, (int)((((float)num) / 100) * am.GetStreamMaxVolume(Stream.Notification)), VolumeNotificationFlags.ShowUi);
                }

                Cook.Instance.NotifyPopUpAccept();
            }, (num) =>
            {
                if (current != num)
                {
                    am.SetStreamVolume(Stream.Notification, (int)((((float)num) / 100) * am.GetStreamMaxVolume(Stream.Notification)), VolumeNotificationFlags.ShowUi);
                }
            });
            _dialog.Show(Activity.FragmentManager, "TAG");
        }

        /// <summary>
        /// The old name is prefilled in the input; the confirmed text goes to the core as the new
        /// device name, and closing reports NotifyPopUpClose.
        /// </summary>
        public void ShowPopupBLEDeviceRename(string title, string message, string buttonText, string oldName)
        {
            CheckClosePreviousDialog(_dialog);

            _dialog = new TextInputDialogFragment(AlertKind.SETUP, AlertButtonKind.OK, message, oldName, null, buttonText, null, title, null, null, () =>
            {
                Cook.Instance.NotifyPopUpClose();
            }, (text) =>
            {
                Cook.Instance.NotifyNewTelladexDeviceName(text);
            });
            _dialog.Show(Activity.FragmentManager, "TAG");
        }

        /// <summary>
        /// The index the user picks in the names list is reported to the core, not the name itself.
        /// </summary>
        public void ShowPopupBLEDevicePicker(string message, string buttonText, List<string> names, int preSelect)
        {
            CheckClosePreviousDialog(_dialog);

            _dialog = new ListDialogFragment(AlertKind.SETUP, AlertButtonKind.OK, names.ToArray(), preSelect, null, buttonText, null, message, null, null, () =>
            {
                Cook.Instance.NotifyPopUpClose();
            }, (index) =>
            {
                Cook.Instance.NotifyChosenDeviceName(index);
            });
            _dialog.Show(Activity.FragmentManager, "TAG");
        }

        /// <summary>
        /// One callback reports the preselected index unchanged (for example preSelect 2 gives
        /// NotifyChosenPotSize(2)); the index callback reports the chosen entry.
        /// </summary>
        public void ShowPopupPotSizePicker(string message, string buttonText, List<string> sizes, int preSelect)
        {
            CheckClosePreviousDialog(_dialog);

            _dialog = new ListDialogFragment(AlertKind.SETUP, AlertButtonKind.OK, sizes.ToArray(), preSelect, null, buttonText, null, message, () =>
            {
                Cook.Instance.NotifyChosenPotSize(preSelect);
            }, null, () =>
            {
                Cook.Instance.NotifyPopUpClose();
            }, (index) =>
            {
                Cook.Instance.NotifyChosenPotSize(index);
            });
            _dialog.Show(Activity.FragmentManager, "TAG");
        }

        /// <summary>
        /// Only a CookActivity can show the page after the process; with any other activity the
        /// call does nothing.
        /// </summary>
        public void ShowCookProcessAfter()
        {
            if (Activity is CookActivity)
            {
                (Activity as CookActivity).LoadLastPage();
            }
        }

        /// <summary>
        /// Dismisses only a showing dialog; the reference is kept, so a later ShowPopup with an id
        /// compares against it.
        /// </summary>
        public void DismissPopup()
        {
            if (_dialog != null && _dialog.Dialog != null && _dialog.Dialog.IsShowing)
            {
                _dialog.Dismiss();
            }
        }

        public void CookEnd()
        {
            // Clears the keep-screen-on flag on the activity window.
            Activity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }

        /// <summary>
        /// The flag is read by OnResume and by the settings-changed handler to pick the
        /// after-process branch.
        /// </summary>
        public void CookFinish()
        {
            ((CookActivity)Activity).CookProcessFinished = true;
        }

        public void CookAbort()
        {
            // An abort is handled as back navigation by the activity.
            Activity.OnBackPressed();
        }

        public float CurrentOutputAudioVolume()
        {
            return 1f;
        }

        public bool IsAppInForeground
        {
            get
            {
                return true;
            }
        }

        public bool IsCookViewVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The setup argument is not used; the labels are rebuilt from the presented setup.
        /// </summary>
        public void TimeUpdate(CookSetup setup)
        {
            CurrentPhase(PresentedCookItem.Instance.Setup.ControllerState.CurrentPhase);// update lables
        }
        /// <summary>
        /// Sets label visibility first, then the thermometer time and texts for the phase; the next
        /// and after-next labels show the setup's cook and cooling durations. For example in HEATUP
        /// with no cooling time, the next labels show the cook time and the after-next labels are
        /// emptied. Other phases, such as NONE, leave the texts as they are.
        /// </summary>
        public void CurrentPhase(CookPhase phase)
        {
            LabelVisibility(phase);
            string minutes;
            string seconds;

            switch (phase)
            {
                default:
                    break;
                case CookPhase.HEATUP:
                    _thermometer.CurrentTime = PresentedCookItem.Instance.Setup.ControllerState.CurrentHeatUpTime;
                    _tvCurrentPhaseText.Text = new I18nString(Texts.General.HeatUp, "Aufheizen");
                    TextFormatter.ShortTime(PresentedCookItem.Instance.Setup.CookTime, out minutes, out seconds);
                    _tvNextPhaseTime.Text = minutes + ":" + seconds;
                    _tvNextPhaseText.Text = "(" + new I18nString(Texts.General.Cook, "Garen") + ")";
                    if(PresentedCookItem.Instance.Setup.CoolingTime.TotalSeconds > 0)
                    {
                        TextFormatter.ShortTime(PresentedCookItem.Instance.Setup.CoolingTime, out minutes, out seconds);
                        _tvAfterNextPhaseTime.Text = minutes + ":" + seconds;
                        _tvAfterNextPhaseText.Text = "(" + new I18nString(Texts.General.Cool, "Abkühlen") + ")";
                    }
                    else
                    {
                        _tvAfterNextPhaseTime.Text = "";
                        _tvAfterNextPhaseText.Text = "";
                    }
                    break;
                case CookPhase.COOK:
                    _thermometer.CurrentTime = PresentedCookItem.Instance.Setup.ControllerState.CurrentCookTime;
                    _tvCurrentPhaseText.Text = new I18nString(Texts.General.Cook, "Garen");
                    if (PresentedCookItem.Instance.Setup.CoolingTime.TotalSeconds > 0)
                    {
                        TextFormatter.ShortTime(PresentedCookItem.Instance.Setup.CoolingTime, out minutes, out seconds);
                        _tvNextPhaseTime.Text = minutes + ":" + seconds;
                        _tvNextPhaseText.Text = "(" + new I18nString(Texts.General.Cool, "Abkühlen") + ")";
                    }
                    else
                    {
                        _tvNextPhaseTime.Text = "";
                        _tvNextPhaseText.Text = "";
                    }
                    break;
                case CookPhase.COOL:
                    _thermometer.CurrentTime = PresentedCookItem.Instance.Setup.ControllerState.CurrentCoolingTime;
                    _tvCurrentPhaseText.Text = new I18nString(Texts.General.Cool, "Abkühlen");
                    break;
            }

            // On entering a new real phase, the completed progress catches up with the active one;
            // for example active 60 and done 30 on entering COOK makes done 60.
            if (_lastHandledPhase != phase && phase != CookPhase.NONE)
            {
                PresentedCookItem.Instance.Setup.ControllerState.ProgressDone = PresentedCookItem.Instance.Setup.ControllerState.ProgressActive;
            }

            _lastHandledPhase = phase;
        }

        public void Progress(float percent)
        {
            // in order that active and done progress are not race conditioned setting active needs to decrease done if necessary and update the thermometer 
            if (PresentedCookItem.Instance.Setup.ControllerState.ProgressDone > percent)
            {
                // For example done 70 with a new percent of 50 sets done to 49 and active to 50,
                // so done stays below active.
                PresentedCookItem.Instance.Setup.ControllerState.ProgressDone = percent - 1f;
            }
            PresentedCookItem.Instance.Setup.ControllerState.ProgressActive = percent;
            // Called before the thermometer update so a phase change can still move ProgressDone
            // up to ProgressActive first.
            CurrentPhase(PresentedCookItem.Instance.Setup.ControllerState.CurrentPhase);

            _thermometer.PercentDone = (int)PresentedCookItem.Instance.Setup.ControllerState.ProgressDone;
            _thermometer.PercentActive = (int)PresentedCookItem.Instance.Setup.ControllerState.ProgressActive;
        }

        /// <summary>
        /// Posts to the UI thread because temperature updates can come from other threads.
        /// </summary>
        public void CurrentTemperature(float temperature, bool anim = true)
        {
            Activity.RunOnUiThread(() =>
            {
                if (_lastOrientation != Utils.CurrentOrientation)
                {
                    _thermometer.SetCurrentTemperature(temperature, false);
                    _lastOrientation = Utils.CurrentOrientation;
                }
                else
                {
                    _thermometer.SetCurrentTemperature(temperature, anim);
                }
            });
        }

        public void StartHeatingAnimation()
        {
            _thermometer.StartHeatingAnimation();
        }

        public void TargetTemperature(float temperature)
        {
            _thermometer.TargetTemperature = temperature;
        }

        public void LoadAnimation(string path)
        {
            // start with a delay because doing webview.LoadData before thermometer animation start results in laggy Thermometer
            // because of this I posted this method with Post -> got null reference exceptions -> load again with delay
            Task.Factory.StartNew(async () => {
                await Task.Delay(100); // Task.Delay in an async method will delay executing the rest of the method (will not block main thread!)
                // If the fragment is not yet added, the call waits 500 ms and runs LoadAnimation
                // again once, which starts a new task with its own 100 ms delay; a second failure
                // is dropped because the flag stays set until OnResume.
                if (IsAdded)
                {
                    string svgString;
                    // The path is a raw resource name resolved by ResourceGen, and the whole file
                    // is read as text into the page.
                    using (System.IO.Stream stream = Resources.OpenRawResource(ResourceGen.GetRawResourceByName(path)))
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            svgString = sr.ReadToEnd();
                        }
                    }

                    Activity.RunOnUiThread(() =>
                    {
                        // The SVG is wrapped in an outer div sized to the webview's height in
                        // pixels and an inner div centred by margin auto at 50% height and 45%
                        // width.
                        _webview.LoadData("<html><head></head><body style=\"margin:0;padding:0;\"><div style=\"width:100%;height:" + _webview.AbsoluteHeight + "px;position:relative;\">" +
                                      "<div style=\"position:absolute;top:25;bottom:0;left:0;right:0;margin:auto;height:50%;width:45%;\">" + 
                                      svgString +
                                      "</div>" +
                                      "</div></body></html>", "text/html", "UTF-8");
                    });
                }
                else if(!_loadAnimationRetried)
                {
                    _loadAnimationRetried = true;

                    await Task.Delay(500); // give view another chance to load

                    this.LoadAnimation(path);
                }
            });
        }

        /// <summary>
        /// False uses Gone here, whereas OnResume hides the webview with Invisible.
        /// </summary>
        public void AnimationVisibility(bool visibility)
        {
            if (visibility)
            {
                _webview.Visibility = ViewStates.Visible;
            }
            else
            {
                _webview.Visibility = ViewStates.Gone;
            }
        }

        public void BluetoothRSSI(BLE_RECEPTION reception)
        {
            _thermometer.BLEReception = reception;
        }

        public void BluetoothCountDownVisibility(bool visibility)
        {
            _thermometer.CountDownVisibility = visibility;
        }

        /// <summary>
        /// Null is passed through to the thermometer as it is.
        /// </summary>
        public void BluetoothCountDownTime(int? seconds)
        {
            _thermometer.CountDownSeconds = seconds;
        }

        /// <summary>
        /// Shows the labels a phase needs: HEATUP shows both upcoming phases, COOK only the next
        /// one, and COOL none. In COOL the current phase text is also made invisible when the
        /// cooling time is zero; other phases keep the current visibility.
        /// </summary>
        public void LabelVisibility(CookPhase state)
        {
            switch (state)
            {
                case CookPhase.HEATUP:
                    _tvNextPhaseTime.Visibility = ViewStates.Visible;
                    _tvNextPhaseText.Visibility = ViewStates.Visible;
                    _tvAfterNextPhaseTime.Visibility = ViewStates.Visible;
                    _tvAfterNextPhaseText.Visibility = ViewStates.Visible;
                    break;
                case CookPhase.COOK:
                    _tvNextPhaseTime.Visibility = ViewStates.Visible;
                    _tvNextPhaseText.Visibility = ViewStates.Visible;
                    _tvAfterNextPhaseTime.Visibility = ViewStates.Gone;
                    _tvAfterNextPhaseText.Visibility = ViewStates.Gone;
                    break;
                case CookPhase.COOL:
                    if (PresentedCookItem.Instance.Setup.ControllerState.CurrentCoolingTime == TimeSpan.Zero)
                    {
                        _tvCurrentPhaseText.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        _tvCurrentPhaseText.Visibility = ViewStates.Visible;
                    }
                    _tvNextPhaseTime.Visibility = ViewStates.Gone;
                    _tvNextPhaseText.Visibility = ViewStates.Gone;
                    _tvAfterNextPhaseTime.Visibility = ViewStates.Gone;
                    _tvAfterNextPhaseText.Visibility = ViewStates.Gone;
                    break;
                default:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Forwards each broadcast from the cook service to CookActionIntentHandler together with
        /// the owning fragment, which then receives the matching interface calls.
        /// </summary>
        internal class CookServiceReceiver : BroadcastReceiver
        {
            CookProcessFragment _cpf;

            public CookServiceReceiver(CookProcessFragment f)
            {
                _cpf = f;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                CookActionIntentHandler.Handle(intent, _cpf);
            }
        }
    }
}
