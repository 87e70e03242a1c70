/*
 * Runs one cooking session against a Bluetooth LE thermometer and a DM_Control controller, as a
 * singleton. StartCook stores the setup, the instruction UI and the thermometer view, then starts
 * a scan. Discovery, device naming and pot-size popups lead to a connection, and the first
 * temperature notification starts the controller on a background task. Controller events then
 * become instruction text, popups, sounds, local notifications and fields in the setup's
 * ControllerState, which mirror what the views show. User answers come back through the Notify*
 * methods, which act on the one popup the class remembers as open, and StopCook tears everything
 * down again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Concurrent;

using Xamarin;
using DM_Control;
using Telladex.Communication;
using Telladex.Core.I18n;
using Telladex.Core.Settings;
using Telladex.Core.Utils;
using Telladex.DataAccess;
using Telladex.Models.JSON;
using Telladex.Models.SQLiteTables;

namespace Telladex.Core.Cooking
{
	public class Cook
	{
		/// <summary>
		/// Records which popup is open, because the Notify* callbacks carry no popup id. Only one
		/// is tracked, and showing a new popup overwrites it.
		/// </summary>
		private enum ActivePopUp
		{
			NONE,
			COOK_CONTROLLER_ERROR,
			COOK_CONTROLLER_ERROR_INSTRUCTION,
			COOK_CONTROLLER_CMD,
			COOK_CONTROLLER_INFO,
			COOK_CONTROLLER_DISCONNECT_INFO,
			ABORT_REQUEST,
			BLE_CONNECT_TIMEOUT,
			BLE_SCAN,
			BLE_CONNECTING,
			BLE_RENAME,
			BLE_POT_CHOOSE,
			BLE_DEVICE_CHOOSE,
			AUDIO_HINT
		}

		/// <summary>
		/// Raised with true once StartCooking has started the controller and with false in
		/// StopCook. The empty delegate lets it be invoked without a null check.
		/// </summary>
		public event EventHandler<bool> CookActive = delegate { };
		/// <summary>
		/// Created eagerly, so the constructor's repository subscription is made once and stays for
		/// the life of the app.
		/// </summary>
		private static Cook _instance = new Cook();

		/// <summary>
		/// While true, a disconnect schedules a rescan after 1 s, a connection timeout retries
		/// Connect, and a discovery of the selected device reconnects. StopBLE clears it, and so
		/// does reaching the maximum number of connection attempts.
		/// </summary>
		private bool _autoReconnectBLE;
		/// <summary>
		/// One-shot permission to connect to the stored device as soon as discovery reports it.
		/// StartBLE sets it, and the first such connect or StopBLE clears it.
		/// </summary>
		private bool _allowConnectToDiscovered;
		private bool _isConnected;
		private string _currentMessage;
		private string _currentErrorInstructionBody;
		private string _currentInfoText;
		private UserMessages _currentMessageID;
		private Errorcodes _lastErrorID;
		/// <summary>
		/// Keeps the last non-zero error even after a NO_ERROR message resets _lastErrorID, so the
		/// feedback sent from the error popups names the error the user saw.
		/// </summary>
		private Errorcodes _lastValidErrorID;
		/// <summary>
		/// True while the disconnect countdown is shown. The first Disconnected message with a time
		/// plays the sound and opens the popup, later ones only update it, and Connected clears it.
		/// </summary>
		private bool _bleCountDownStarted;
		private DM_Control.DM_Control _controller;
		private ICookThermometer _cookThermometer;
		private ICookInstruction _cookInstruction;
		private ActivePopUp _currentPopUp;
		/// <summary>
		/// Last state reported by the controller. The temperature display and the phase mapping
		/// compare it against DM_State by enum order.
		/// </summary>
		private DM_State _currentControllerState;
		private bool _bleHandlersAttached;
		/// <summary>
		/// Counts rescans after a scan stops without a connection. Once it exceeds
		/// BLE_CONNECTION_MAX_ATTEMPTS, the timeout popup is shown instead of another scan.
		/// </summary>
		private int _scanAttempts;
		/// <summary>
		/// Set when the stored device is connected straight from discovery. It keeps the scan-stop
		/// handler from offering rename or device choice again.
		/// </summary>
		private bool _connectingToSelected;
		private BLEDevice _newDevice;
		/// <summary>
		/// Same order as the names in the device picker, so the index handed back to
		/// NotifyChosenDeviceName selects from this list.
		/// </summary>
		private List<BLEDevice> _devicesToChoose;
		/// <summary>
		/// Set by StartCook and consumed by the first characteristic notification, which starts the
		/// controller with that notification's temperature.
		/// </summary>
		private bool _willStartCookProcess;
		private bool _needToDeAttachDisconnectHandler;
		/// <summary>
		/// Loop condition of the repeating alert started by InitSoundRepeats. Clearing it ends the
		/// loop when its current 10 s wait ends.
		/// </summary>
		private bool _repeatSound;
		/// <summary>
		/// Cancels the wait of the repeating alert loop, so StopSoundRepeats silences it at once
		/// and a new loop can replace the old one.
		/// </summary>
		private CancellationTokenSource _repeatSoundCanceler;
		/// <summary>
		/// Seconds of the last disconnect countdown shown. The countdown popup is refreshed only
		/// when a new value differs from it.
		/// </summary>
		private int _lastCountDownSeconds;
		private long _bgTaskID;
		/// <summary>
		/// Set by StopCook before the background task is stopped. The second action passed in
		/// StartCooking checks it and posts its notification only while the session has not been
		/// stopped.
		/// </summary>
		private bool _bgTaskStopped;
		private CookSetup _cookSetup;
		/// <summary>
		/// True from the end of StartCooking's setup until StopCook. Abort requests, RSSI
		/// forwarding, temperature buffering and the scan-stop logic depend on it.
		/// </summary>
		private bool _cookProcessActive;

		private Cook()
		{
			_autoReconnectBLE = false;
			_allowConnectToDiscovered = false;
			_isConnected = false;
			_currentMessageID = UserMessages.NoMessage;
			_lastErrorID = Errorcodes.NO_ERROR;
			_lastValidErrorID = Errorcodes.NO_ERROR;
			_bleCountDownStarted = false;
			_bleHandlersAttached = false;
			_scanAttempts = 0;
			_connectingToSelected = false;
			_devicesToChoose = new List<BLEDevice>();
			_willStartCookProcess = false;
			_needToDeAttachDisconnectHandler = false;
			_repeatSound = false;
			_repeatSoundCanceler = null;
			_lastCountDownSeconds = 0;
			_bgTaskStopped = false;

			// Discovery listener. It connects only when the discovered id equals the stored
			// TelladexDevice and the RSSI lies above BLE_RECEPTION_MIN_TO_CONNECT but below 0, so
			// a reading of 0 never connects.
			TelladexRepository.Instance.FoundBLEDevicesChanged += (object sender, BLEDevice e) => {
				if (e == null)
					return;
				// First branch, the first match after StartBLE: it shows the connecting popup. The
				// else branch reconnects quietly while auto-reconnect is on.
				if (_allowConnectToDiscovered &&
					e.PeripheralIdentifier == TelladexRepository.Instance.TelladexDevice.Value &&
					e.RSSI > BLEManager.BLE_RECEPTION_MIN_TO_CONNECT && e.RSSI < 0) {
					// Cleared before connecting so the popup branch runs once per StartBLE.
					// Setting _autoReconnectBLE here sends later matches to the quiet reconnect
					// branch.
					_allowConnectToDiscovered = false;
					_connectingToSelected = true;
					ShowConnectingPopup();
					_autoReconnectBLE = true;
					BLEManager.Instance.Connect(e);
				} else if (_autoReconnectBLE &&
				         e.PeripheralIdentifier == TelladexRepository.Instance.TelladexDevice.Value &&
				         e.RSSI > BLEManager.BLE_RECEPTION_MIN_TO_CONNECT && e.RSSI < 0) {
					BLEManager.Instance.Connect(e);
				}
			};
		}

		public static Cook Instance {
			get {
				return _instance;
			}
		}

		/// <summary>
		/// Null until StartCook. StopCook resets its flags but keeps the reference, so the abort
		/// and finish paths can still read it.
		/// </summary>
		public CookSetup CookSetup {
			get {
				return _cookSetup;
			}
		}

		public bool CookProcessActive {
			get {
				return _cookProcessActive;
			}
		}

		#region Cook controll

		/// <summary>
		/// Only stores the session objects and starts Bluetooth. The controller is created later,
		/// by the first temperature notification. If Bluetooth is unsupported or OFF, StartBLE does
		/// nothing and no cooking starts.
		/// </summary>
		public void StartCook(ICookInstruction cookInstruction, ICookThermometer cookThermometer, CookSetup setup)
		{
			_cookSetup = setup;
			_cookInstruction = cookInstruction;
			_cookThermometer = cookThermometer;
			_willStartCookProcess = true;
			StartBLE();
		}

		/// <summary>
		/// Guards each teardown step with a null check, so it can also run before a controller
		/// exists, for example from EarlyCookAbort while still connecting. It ends the controller
		/// and detaches its handlers before dropping the reference. It then stops the buffer,
		/// announces the inactive state, releases Bluetooth and the alert loop, and marks and stops
		/// the background task.
		/// </summary>
		public void StopCook()
		{
			if (_cookSetup != null) {
				_cookSetup.UsedToCook = false;
				_cookSetup.Controller = null;
			}
			if (_cookInstruction != null)
				_cookInstruction.CookEnd();
			// EndControl and the detach must run while _controller is still set, because the field
			// is set to null further down.
			if (_controller != null) {
				_controller.EndControl();
				DetachCookControllerEventHandlers();
			}
			TempDataBuffer.Instance.Stop();
			_cookProcessActive = false;
			CookActive(this, _cookProcessActive);
			StopBLE();
			StopSoundRepeats();
			_controller = null;
			// Set before StopBackgroundTask, so the action given to the task sees the session as
			// stopped and skips its notification.
			_bgTaskStopped = true;
			BackgroundTaskHandler.Instance.StopBackgroundTask(_bgTaskID);
		}

		/// <summary>
		/// Shows the AdditionalField1 text that HandleOrdinaryMessage stored for the current
		/// message. It is empty when that message had none. OffSlow and SteamSlow show it with the
		/// steam image.
		/// </summary>
		public void NotifyInstructionTextPressed()
		{
			if (!string.IsNullOrWhiteSpace(_currentInfoText)) {
				_currentPopUp = ActivePopUp.COOK_CONTROLLER_INFO;
				switch (_currentMessageID) {
					case UserMessages.OffSlow:
					case UserMessages.SteamSlow:
						_cookInstruction.ShowPopupWithImage(_currentInfoText, CommonConsts.Images.Settings.STEAM, new I18nString(Texts.General.OK, "OK"));
						break;
					default:
						_cookInstruction.ShowPopup(_currentInfoText, new I18nString(Texts.General.OK, "OK"), -1);
						break;
				}
			}
		}

		/// <summary>
		/// Hides the instruction and its button and stores the hidden state in ControllerState so a
		/// rebuilt view matches, then forwards the press to the controller. It only clears
		/// _repeatSound and does not cancel the token, so a running alert loop stops after its
		/// current 10 s wait.
		/// </summary>
		public void NotifyInstructionButtonPressed()
		{
			if (_cookInstruction != null) {
				_cookInstruction.InstructionVisibility(false);
				_cookInstruction.ButtonVisibility(false);
				StoreCurrentInstructions(visibility: false, buttonVisibility: false);
			}
			if (_controller != null) {
				_controller.ButtonPressed();
			}
			_repeatSound = false;
		}

		/// <summary>
		/// Has no effect before the controller has started. The answer arrives in NotifyPopUpAccept
		/// or NotifyPopUpNo under ABORT_REQUEST.
		/// </summary>
		public void NotifyButtonAbortRequest()
		{
			if (_cookProcessActive) {
				_currentPopUp = ActivePopUp.ABORT_REQUEST;
				_cookInstruction.ShowPopup(
					new I18nString(Texts.General.Messages.AbortCook, "Möchten Sie den aktuellen Kochvorgang wirklich abbrechen?"),
					new I18nString(Texts.General.NoButton, "NEIN"),
					new I18nString(Texts.General.YesButton, "JA"));
			}
		}

		/// <summary>
		/// Closing the connecting popup cancels the session. Closing any other popup only stops a
		/// repeating alert and forgets the popup.
		/// </summary>
		public void NotifyPopUpClose()
		{
			switch (_currentPopUp) {
				case ActivePopUp.BLE_CONNECTING:
					EarlyCookAbort();
					break;
				default:
					break;
			}
			if (_repeatSound) {
				StopSoundRepeats();
			}
			_currentPopUp = ActivePopUp.NONE;
		}

		/// <summary>
		/// Acts on the confirm button of whichever popup _currentPopUp records. Every path then
		/// stops a repeating alert and resets the popup to NONE.
		/// </summary>
		public void NotifyPopUpAccept()
		{
			switch (_currentPopUp) {
				case ActivePopUp.ABORT_REQUEST:
				case ActivePopUp.BLE_CONNECTING:
					EarlyCookAbort();
					if ((bool)TelladexRepository.Instance.AllowUsageStatistics) {
						// Manual cooks have no CookItem, so they report the MANUAL enum value and
						// its name. Other kinds report the item's ID and Caption.
						if (_cookSetup.Kind == CookKind.MANUAL) {
							Insights.Track(CommonConsts.Insights.TrackID.ABORT_COOK,
								new Dictionary<string,string> { 
									{CommonConsts.Insights.COOK_ITEM_ID, ((int)CookKind.MANUAL).ToString()},
									{CommonConsts.Insights.COOK_ITEM_NAME, CookKind.MANUAL.ToString()}
								});
						} else {
							Insights.Track(CommonConsts.Insights.TrackID.ABORT_COOK,
								new Dictionary<string,string> { 
									{CommonConsts.Insights.COOK_ITEM_ID, _cookSetup.CookItem.ID},
									{CommonConsts.Insights.COOK_ITEM_NAME, _cookSetup.CookItem.Caption}
								});
						}
					}
					break;
				case ActivePopUp.COOK_CONTROLLER_ERROR:
					// Confirming the error popup reports the last error as SOLVED.
					_controller.ErrorFeedback((int)_lastValidErrorID, ErrorHandling.SOLVED);
					break;
				// Confirming "continue searching" resets the attempt counter, turns auto-reconnect
				// back on and starts a new scan after disconnecting.
				case ActivePopUp.BLE_CONNECT_TIMEOUT:
					BLEManager.Instance.Disconnect();
					_autoReconnectBLE = true;
					_scanAttempts = 0;
					BLEManager.Instance.Scan();
					break;
				// This popup is shown when the app is in the foreground but the cook view is not,
				// so its OK counts as pressing the instruction button.
				case ActivePopUp.COOK_CONTROLLER_CMD:
					NotifyInstructionButtonPressed();
					break;
				case ActivePopUp.COOK_CONTROLLER_ERROR_INSTRUCTION:
					// The user follows the error's instructions (stove off, pot opened): the
					// controller pauses until the button is pressed.
					_controller.ErrorFeedback((int)_lastValidErrorID, ErrorHandling.PAUSED);
					break;
				// The scanning popup's only button is cancel, so confirming it aborts.
				case ActivePopUp.BLE_SCAN:
					EarlyCookAbort();
					break;
				default:
					break;
			}
			if (_repeatSound) {
				StopSoundRepeats();
			}
			_currentPopUp = ActivePopUp.NONE;
		}

		/// <summary>
		/// Handles the other button. For the error popup it opens the instruction body, for the
		/// abort question it keeps cooking, and for the search timeout it ends the session.
		/// </summary>
		public void NotifyPopUpNo()
		{
			switch (_currentPopUp) {
				case ActivePopUp.COOK_CONTROLLER_ERROR:
					// The instruction popup stays recorded so that its OK reaches
					// NotifyPopUpAccept, which sends PAUSED feedback for the same error.
					_currentPopUp = ActivePopUp.COOK_CONTROLLER_ERROR_INSTRUCTION;
					_cookInstruction.ShowPopup(_currentErrorInstructionBody, new I18nString(Texts.General.OK, "OK"), -1);
					break;
				case ActivePopUp.ABORT_REQUEST:
					break;
				case ActivePopUp.BLE_CONNECT_TIMEOUT:
					StopCook();
					_cookInstruction.CookAbort();
					break;
			}
			if (_repeatSound) {
				StopSoundRepeats();
			}
			// Every answer except the one that just opened the instruction popup resets the popup
			// state.
			if (_currentPopUp != ActivePopUp.COOK_CONTROLLER_ERROR_INSTRUCTION)
				_currentPopUp = ActivePopUp.NONE;
		}

		/// <summary>
		/// Ignored unless the rename popup is open. A blank name gets PeripheralName, a space and
		/// the stored-device count plus one, so with 2 stored devices the suffix is " 3". That is
		/// the same default the rename popup proposes. The device is then stored and selected, and
		/// pot-size selection follows, which leads to the connection.
		/// </summary>
		public void NotifyNewTelladexDeviceName(string devName)
		{
			// BLE_RENAME
			if (_currentPopUp == ActivePopUp.BLE_RENAME) {
				_currentPopUp = ActivePopUp.NONE;
				if (string.IsNullOrWhiteSpace(devName)) {
					_newDevice.PeripheralCustomName = _newDevice.PeripheralName + " " + (TelladexRepository.Instance.StoredDevices.Count + 1).ToString();
				} else {
					_newDevice.PeripheralCustomName = devName;
				}
				TelladexRepository.Instance.StoreOrUpdateBLEDevice(_newDevice);
				TelladexRepository.Instance.TelladexDevice.Value = _newDevice.PeripheralIdentifier;
				ShowPotSizeChoosePopup();
			}
		}

		/// <summary>
		/// The index selects from _devicesToChoose as it was built when the scan stopped. A device
		/// already stored is reselected and goes straight to pot size. An unknown device is renamed
		/// first.
		/// </summary>
		public void NotifyChosenDeviceName(int listIndex)
		{
			if (_currentPopUp == ActivePopUp.BLE_DEVICE_CHOOSE) {
				_currentPopUp = ActivePopUp.NONE;
				BLEDevice stored = TelladexRepository.Instance.GetStoredBLEDevice(_devicesToChoose[listIndex].PeripheralIdentifier);
				if (stored != null) {
					TelladexRepository.Instance.StoreOrUpdateBLEDevice(stored);
					TelladexRepository.Instance.TelladexDevice.Value = stored.PeripheralIdentifier;
					ShowPotSizeChoosePopup();
				} else {
					_newDevice = _devicesToChoose[listIndex];
					ShowBLERename(_newDevice);
				}
			}
		}

		/// <summary>
		/// The index refers to Potsize.AvailableSettings in the order ShowPotSizeChoosePopup listed
		/// them. After storing the choice it shows the connecting popup and connects to the
		/// selected device with auto-reconnect on.
		/// </summary>
		public void NotifyChosenPotSize(int listIndex)
		{
			// BLE_POT_CHOOSE
			if (_currentPopUp == ActivePopUp.BLE_POT_CHOOSE) {
				_currentPopUp = ActivePopUp.NONE;
				TelladexRepository.Instance.Potsize.Value = TelladexRepository.Instance.Potsize.AvailableSettings.ToList()[listIndex].Key;
				ShowConnectingPopup();
				_autoReconnectBLE = true;
				BLEManager.Instance.Connect(TelladexRepository.Instance.SelectedBLEDevice);
			}
		}

		/// <summary>
		/// Builds and starts the controller on a task registered with BackgroundTaskHandler. The
		/// controller is created and configured for a manual or predefined cook and linked to the
		/// setup. It is then initialised and its handlers attached before StartControl, so events
		/// raised once control runs are handled. The triggering temperature is the buffer's first
		/// sample.
		/// </summary>
		private void StartCooking(float firstTemperature)
		{
			_bgTaskID = BackgroundTaskHandler.Instance.StartBackgroundTask(Task.Factory.StartNew(() => {
				_bgTaskStopped = false;
				_controller = PrepareCookController.GetController();
				_controller.Version = TelladexRepository.Instance.CurrentVersionBundle + ", v. " + TelladexRepository.Instance.CurrentVersion + " (Build " + TelladexRepository.Instance.CurrentBuildNumber + "), " + TelladexRepository.Instance.CurrentDeviceName + ", " + TelladexRepository.Instance.CurrentOSVersion + ", " + TelladexRepository.Instance.CurrentDeviceKind;
				if (_cookSetup.Kind == CookKind.MANUAL) {
					PrepareCookController.Manual(_controller);
				} else {
					PrepareCookController.Predefined(_controller, _cookSetup);
				}
				// Linking the controller to the setup lets StopCook undo both flags later.
				_cookSetup.UsedToCook = true;
				_cookSetup.Controller = _controller;
				_controller.Init();
				_currentControllerState = DM_State.Init;
				AttachCookControllerEventHandlers();
				TempDataBuffer.Instance.Start(_controller);
				// The setting is stored as text, so logging runs only when it equals
				// bool.TrueString. The log folder is created on first use.
				if ((string)TelladexRepository.Instance.ControllerLoggingEnabled == bool.TrueString) {
					string path = CommonConsts.Misc.ANDROID_PATH_SD_RENDAVIO + "telladex-logs" + System.IO.Path.DirectorySeparatorChar;
					if (!System.IO.Directory.Exists(path)) {
						System.IO.Directory.CreateDirectory(path);
					}
					CookLogger.Instance.StartNew(path);
					CookLogger.Instance.SetController(_controller);
				}
				_controller.StartControl();

				// Resets progress in both the stored state and the view, so a reused setup does
				// not carry progress over.
				_cookSetup.ControllerState.ProgressDone = 0;
				_cookSetup.ControllerState.ProgressActive = 0;
				_cookThermometer.Progress(0);

				TempDataBuffer.Instance.StoreNewTemperature(firstTemperature);
				_cookProcessActive = true;
				CookActive(this, _cookProcessActive);

				// The volume hint appears only when sound is not set to NO_SOUND and the output
				// volume is below half.
				if (_cookInstruction != null && (NotifySoundKind)TelladexRepository.Instance.Sound != NotifySoundKind.NO_SOUND) {
					if (_cookInstruction.CurrentOutputAudioVolume() < 0.5f) {
						_currentPopUp = ActivePopUp.AUDIO_HINT; 
						_cookInstruction.ShowPopupVolumeSlider(
							new I18nString(Texts.General.Messages.AudioTooLow, "Die Lautstärke ist niedrig eingestellt. Damit Sie keine Kochanweisungen überhören, sollte die Lautstärke erhöht werden."),
							new I18nString(Texts.General.OK, "OK"));
					}
				}

				// Start tracking uses the same manual versus item split as abort and finish.
				if ((bool)TelladexRepository.Instance.AllowUsageStatistics) {
					if (_cookSetup.Kind == CookKind.MANUAL) {
						Insights.Track(CommonConsts.Insights.TrackID.START_COOK,
							new Dictionary<string,string> { 
								{CommonConsts.Insights.COOK_ITEM_ID, ((int)CookKind.MANUAL).ToString()},
								{CommonConsts.Insights.COOK_ITEM_NAME, CookKind.MANUAL.ToString()}
							});
					} else {
						Insights.Track(CommonConsts.Insights.TrackID.START_COOK,
							new Dictionary<string,string> { 
								{CommonConsts.Insights.COOK_ITEM_ID, _cookSetup.CookItem.ID},
								{CommonConsts.Insights.COOK_ITEM_NAME, _cookSetup.CookItem.Caption}
							});
					}
				}
			}), new Action(() => {
				if (!_bgTaskStopped)
					LocalNotification.Instance.Notify(LocalNotification.NotificationType.SYSTEM, 0,
					                                  new I18nString(Texts.General.Messages.BeforeAppStop, "Zurück ins Signal und App öffnen"));
			}));
		}

		/// <summary>
		/// Mirrors what was sent to the instruction view into ControllerState. Arguments left null
		/// keep their field unchanged, so one call can update one field. An empty string for an
		/// icon path clears it.
		/// </summary>
		private void StoreCurrentInstructions(string text = null, bool? visibility = null, bool? buttonVisibility = null, string iconPath = null, string trailingIconPath = null)
		{
			if (text != null)
				_cookSetup.ControllerState.CurrentInstructionText = text;
			if (visibility.HasValue)
				_cookSetup.ControllerState.CurrentInstructionVisibility = visibility.Value;
			if (buttonVisibility.HasValue)
				_cookSetup.ControllerState.CurrentInstructionButtonVisibility = buttonVisibility.Value;
			if (iconPath != null)
				_cookSetup.ControllerState.CurrentInstructionIconPath = iconPath;
			if (trailingIconPath != null)
				_cookSetup.ControllerState.CurrentInstructionTextTrailingIconPath = trailingIconPath;
		}

		#endregion

		#region BLE


		/// <summary>
		/// Does nothing when Bluetooth is UNSUPPORTED or OFF. Handlers are attached only once,
		/// guarded by _bleHandlersAttached. The connection flags are reset for a new search. Scan
		/// results reach the constructor's discovery listener and the STOP_SCANNING case of
		/// CookBLEStateChange.
		/// </summary>
		private void StartBLE()
		{
			if (BLEManager.BLEState != BLEManager.BLE_STATE.UNSUPPORTED &&
				BLEManager.BLEState != BLEManager.BLE_STATE.OFF) {
				if (!_bleHandlersAttached) {
					BLEManager.Instance.BLEDeviceConnected += CookBLEConnected;
					BLEManager.Instance.BLEDeviceDisconnected += CookBLEDisconnected;
					BLEManager.Instance.BLEStateChange += CookBLEStateChange;
					BLEManager.Instance.BLECharacteristicNotification += CookBLECharacteristicNotification;
					BLEManager.Instance.BLERSSIUpdate += CookBLERssiUpdate;
					_bleHandlersAttached = true;
				}
				_allowConnectToDiscovered = true;
				_scanAttempts = 0;
				_connectingToSelected = false;
				_isConnected = false;
				_autoReconnectBLE = true;
				// POWERED_OFF is distinct from OFF here: the handlers stay attached and the user
				// is asked to switch Bluetooth on. The POWERED_ON transition later resumes the
				// search.
				if (BLEManager.BLEState == BLEManager.BLE_STATE.POWERED_OFF) {
					ShowBLEOffPopUp();
				} else {
					BLEManager.Instance.Scan();
				}
			}
		}

		/// <summary>
		/// Clears both reconnect flags before Sleep or Disconnect, so a disconnect event that
		/// reaches CookBLEDisconnected before the handlers are removed schedules no rescan. A
		/// connected device is put to sleep rather than disconnected.
		/// </summary>
		private void StopBLE()
		{
			if (BLEManager.BLEState != BLEManager.BLE_STATE.UNSUPPORTED &&
				BLEManager.BLEState != BLEManager.BLE_STATE.OFF) {
				_autoReconnectBLE = false;
				_allowConnectToDiscovered = false;
				if (BLEManager.BLEState == BLEManager.BLE_STATE.CONNECTED) {
					BLEManager.Instance.Sleep();
				} else {
					BLEManager.Instance.Disconnect();
				}

				BLEManager.Instance.BLEDeviceDisconnected -= CookBLEDisconnected;
				BLEManager.Instance.BLEDeviceConnected -= CookBLEConnected;
				BLEManager.Instance.BLEStateChange -= CookBLEStateChange;
				BLEManager.Instance.BLECharacteristicNotification -= CookBLECharacteristicNotification;
				BLEManager.Instance.BLERSSIUpdate -= CookBLERssiUpdate;
				_bleHandlersAttached = false;
			}
		}

		/// <summary>
		/// The raw RSSI goes to the controller only while cooking. The converted value goes to the
		/// stored state and the thermometer only while the cook view is visible.
		/// </summary>
		private void CookBLERssiUpdate(object sender, BLERSSIEventArgs e)
		{
			if (_controller != null && _cookProcessActive) {
				_controller.SignalStrength(e.RSSI);
			}
			if (_cookThermometer != null && _cookInstruction != null && _cookInstruction.IsCookViewVisible) {
				_cookSetup.ControllerState.BLEReception = BLEManager.ConvertRSSI(e.RSSI);
				_cookThermometer.BluetoothRSSI(BLEManager.ConvertRSSI(e.RSSI));
			}
		}

		private void CookBLEConnected(object sender, BLEEventArgs e)
		{
			_isConnected = true;
			DebugPrinter.WriteLine("Connected, wait for values...");
		}

		/// <summary>
		/// Informs the controller of the loss, then schedules a rescan on the thread pool after 1 s
		/// if auto-reconnect is on.
		/// </summary>
		private void CookBLEDisconnected(object sender, BLEEventArgs e)
		{
			_isConnected = false;
			DebugPrinter.WriteLine("Disconnected.");
			if (_controller != null) {
				_controller.ConnectionLost();
			}
			if (_autoReconnectBLE) {
				DebugPrinter.WriteLine("Reconnect in 1s...");
				Task.Factory.StartNew(async () => {
					await Task.Delay(1000);
					BLEManager.Instance.Scan();
				});
			} else {
				DebugPrinter.WriteLine("NO reconnect...");
			}
		}

		/// <summary>
		/// Reacts to Bluetooth manager transitions. System power changes matter only while not
		/// connected. Scan stops drive device selection or retries. Connection timeouts retry or
		/// give up.
		/// </summary>
		private void CookBLEStateChange(object sender, BLEStateEventArgs e)
		{
			switch (e.StateTransition) {
				case BLEManager.BLE_STATE_TRANSITION.SYSTEM_MANAGED:
					if (!_isConnected) {
						if (e.CurrentState == BLEManager.BLE_STATE.POWERED_ON) {
							// While cooking, only a rescan is needed. Otherwise StartBLE
							// reattaches handlers and resets the search flags.
							if (CookProcessActive) {
								BLEManager.Instance.Scan();
							} else {
								StartBLE();
							}
						}
						if (e.CurrentState == BLEManager.BLE_STATE.POWERED_OFF) {
							ShowBLEOffPopUp();
						}
					}
					break;
				case BLEManager.BLE_STATE_TRANSITION.STOP_SCANNING:
					// Before cooking, and unless the stored device was already connected from
					// discovery, a scan stop with results picks the device. Otherwise, while not
					// connected, it retries.
					if (!_connectingToSelected && !_cookProcessActive && TelladexRepository.Instance.DiscoveredDevices.Count > 0) {
						if (TelladexRepository.Instance.DiscoveredDevices.Count == 1) {
							BLEDevice currentDiscovered = TelladexRepository.Instance.DiscoveredDevices[0];
							BLEDevice currentStored = TelladexRepository.Instance.GetStoredBLEDevice(currentDiscovered.PeripheralIdentifier);
							if (currentStored != null) {
								// The stored record takes the freshly discovered PeripheralObject
								// before being saved, selected and connected.
								currentStored.PeripheralObject = currentDiscovered.PeripheralObject;
								TelladexRepository.Instance.StoreOrUpdateBLEDevice(currentStored);
								TelladexRepository.Instance.TelladexDevice.Value = currentStored.PeripheralIdentifier;
								ShowConnectingPopup();
								BLEManager.Instance.Connect(currentStored);
							} else {
								ShowBLERename(currentDiscovered);
							}
						} else {
							_devicesToChoose.Clear();

							// Known devices are listed first and new ones after, so picker index 0
							// prefers a stored device. NotifyChosenDeviceName indexes this same
							// list.
							foreach (BLEDevice dev in TelladexRepository.Instance.DiscoveredDevices) {
								if (TelladexRepository.Instance.GetStoredBLEDevice(dev.PeripheralIdentifier) != null) {
									_devicesToChoose.Add(dev);
								}
							}
							foreach (BLEDevice dev in TelladexRepository.Instance.DiscoveredDevices) {
								if (TelladexRepository.Instance.GetStoredBLEDevice(dev.PeripheralIdentifier) == null) {
									_devicesToChoose.Add(dev);
								}
							}

							// Names shown are PeripheralCustomName in _devicesToChoose order, with
							// index 0 preselected.
							if (_cookInstruction != null) {
								_currentPopUp = ActivePopUp.BLE_DEVICE_CHOOSE;
								List<String> names = new List<string>();
								foreach (BLEDevice d in _devicesToChoose) {
									names.Add(d.PeripheralCustomName);
								}
								_cookInstruction.ShowPopupBLEDevicePicker(
									new I18nString(Texts.General.Messages.FoundMultipleDevices, "Es wurden mehrere aktive Geräte gefunden, bitte wählen Sie eines aus:"),
									new I18nString(Texts.General.OK, "OK"), names, 0);
							}

						}
					} else if (!_isConnected) {

						// Scanner abbrechen
						if (_scanAttempts > BLEManager.BLE_CONNECTION_MAX_ATTEMPTS) {
							// Compared with >, so with a limit of N the popup appears at the scan
							// stop after N+1 rescans, because the counter is increased after each
							// rescan.
							ShowBLETimeoutPopup();
						} else {
							BLEManager.Instance.Scan();
							_scanAttempts++;
						}
					}
					break;
				// Retries the connection to the selected device while auto-reconnect is on. At the
				// maximum number of attempts, auto-reconnect is switched off and the user decides.
				case BLEManager.BLE_STATE_TRANSITION.CONNECTION_ESTABLISHMENT_TIMEOUT:
					if (_autoReconnectBLE)
						BLEManager.Instance.Connect(TelladexRepository.Instance.SelectedBLEDevice);
					break;
				case BLEManager.BLE_STATE_TRANSITION.CONNECTION_ESTABLISHMENT_MAX_ATTEMPTS:
					_autoReconnectBLE = false;
					ShowBLETimeoutPopup();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The first notification after StartCook starts cooking with its temperature. Later ones
		/// during cooking dismiss a connecting popup left open by a reconnect, then feed the
		/// temperature buffer. Notifications outside both cases are ignored.
		/// </summary>
		private void CookBLECharacteristicNotification(object sender, BLECharactersiticEventArgs e)
		{
			if (_willStartCookProcess) {
				_willStartCookProcess = false;
				StartCooking(e.Temperature);
			} else if (_cookProcessActive) {
				if (_currentPopUp == ActivePopUp.BLE_CONNECTING) {
					if (_cookInstruction != null) {
						_cookInstruction.DismissPopup();
						_currentPopUp = ActivePopUp.NONE;
					}
				}
				TempDataBuffer.Instance.StoreNewTemperature(e.Temperature);
				DebugPrinter.WriteLine("temp celsius: " + e.Temperature);
			}
		}

		#endregion

		#region Events


		/// <summary>
		/// Subscribes the eleven controller events. DetachCookControllerEventHandlers removes the
		/// same eleven and must run on the same controller instance.
		/// </summary>
		private void AttachCookControllerEventHandlers()
		{
			_controller.OrdinaryMessageNotification += new DM_Control.OrdinaryMessageEventHandler(HandleOrdinaryMessage);
			_controller.ConnectionMessageNotification += new ConnectionMessageEventHandler(HandleConnectionMessage);
			_controller.ErrorMessageNotification += new DM_Control.GenericMessageEventHandler(HandleErrorMessage);
			_controller.TemperatureNotification += new DM_Control.TemperatureNotificationEventHandler(HandleTemperatureEvent);
			_controller.PercentNotification += new DM_Control.PercentNotificationEventHandler(HandlePercentEvent);
			_controller.ControlStateNotification += new DM_Control.ControlStateNotificationEventHandler(HandleStateNotificationEvent);
			_controller.CookTimeNotification += new DM_Control.TimeNotificationEventHandler(HandleCookTimeEvent);
			_controller.TotalTimeNotification += new DM_Control.TimeNotificationEventHandler(HandleTotalTimeEvent);
			_controller.HeatUpTimeNotification += new DM_Control.TimeNotificationEventHandler(HandleHeatUpTimeEvent);
			_controller.SteamTimeNotification += new DM_Control.TimeNotificationEventHandler(HandleSteamTimeEvent);
			_controller.NextInteractionTimeNotification += new DM_Control.TimeNotificationEventHandler(HandleNextInteractionTimeEvent);
		}

		private void DetachCookControllerEventHandlers()
		{
			_controller.OrdinaryMessageNotification -= HandleOrdinaryMessage;
			_controller.ConnectionMessageNotification -= HandleConnectionMessage;
			_controller.ErrorMessageNotification -= HandleErrorMessage;
			_controller.TemperatureNotification -= HandleTemperatureEvent;
			_controller.PercentNotification -= HandlePercentEvent;
			_controller.ControlStateNotification -= HandleStateNotificationEvent;
			_controller.CookTimeNotification -= HandleCookTimeEvent;
			_controller.TotalTimeNotification -= HandleTotalTimeEvent;
			_controller.HeatUpTimeNotification -= HandleHeatUpTimeEvent;
			_controller.SteamTimeNotification -= HandleSteamTimeEvent;
			_controller.NextInteractionTimeNotification -= HandleNextInteractionTimeEvent;
		}

		/// <summary>
		/// Turns a controller message into instruction text, icon, animation and alerts. Known IDs
		/// take text from the current language. Unknown IDs show the logger's text prefixed with
		/// "*". Every visible change is mirrored into ControllerState through
		/// StoreCurrentInstructions.
		/// </summary>
		private void HandleOrdinaryMessage(object sender, OrdinaryMessageEventArgs om)
		{
			// True means alerts repeat every 10 s until dismissed. A message whose
			// AdditionalField2 is "0" plays its alert once instead.
			bool silentWithButton = true;

			// Button visibility follows every message, NoMessage included.
			_cookInstruction.ButtonVisibility(om.ShowButton);
			StoreCurrentInstructions(buttonVisibility: om.ShowButton);

			if (om.MessageID == (int)UserMessages.NoMessage) {
				_currentMessage = "";
				_cookInstruction.InstructionVisibility(false);
				StoreCurrentInstructions(visibility: false);
			} else {
				var messageKind = DuroLib.Instance.CurrentLanguage.Messages.Where(x => x.ID == om.MessageID);
				if (messageKind.Any()) {
					Message m = messageKind.First();
					// Text that is blank or starts with "-" hides the instruction instead of
					// showing it.
					if (!string.IsNullOrWhiteSpace(m.Text) && !m.Text.StartsWith("-")) {
						// A PowerInfo above 0 is formatted into the text. On gas stoves, levels 1
						// to 3 become Low, Mid and High, and any other level becomes an empty
						// string.
						if (om.PowerInfo != null && om.PowerInfo > 0) {
							if ((StoveKind)TelladexRepository.Instance.StoveType == StoveKind.Gas) {
								_currentMessage = Helpers.TextFormatter.Format(m.Text, GetGasLevel(om.PowerInfo));
							} else {
								_currentMessage = Helpers.TextFormatter.Format(m.Text, om.PowerInfo);
							}
						} else {
							_currentMessage = m.Text;
						}

						// A non-blank AdditionalField1 becomes the info text for
						// NotifyInstructionTextPressed and adds the trailing info icon. Otherwise
						// the info text is cleared so a tap shows nothing.
						if (!string.IsNullOrWhiteSpace(m.AdditionalField1)) {
							_currentInfoText = m.AdditionalField1;
							_cookInstruction.InstructionTextWithTrailingImage(_currentMessage, CommonConsts.Images.Alerts.INFO);
							StoreCurrentInstructions(text: _currentMessage, trailingIconPath: CommonConsts.Images.Alerts.INFO);
						} else {
							_currentInfoText = "";
							_cookInstruction.InstructionText(_currentMessage);
							StoreCurrentInstructions(text: _currentMessage, trailingIconPath: "");
						}
						_cookInstruction.InstructionVisibility(true);
						StoreCurrentInstructions(visibility: true);

						// AdditionalField2 == "1" will blink (we ignore, blinking is now handled via "r" property in the Gif animation)
						if (m.AdditionalField2 == "0") {
							silentWithButton = false;
						}
					} else {
						_currentMessage = "";
						_cookInstruction.InstructionText(_currentMessage);
						_cookInstruction.InstructionVisibility(false);
						StoreCurrentInstructions(text: _currentMessage, visibility: false);
					}

					// Pic "1" and "2" select the stove-level and on-button images. Any other
					// value, or none, clears the image.
					if (!string.IsNullOrWhiteSpace(m.Pic)) {
						if (m.Pic.Equals("1")) {
							_cookInstruction.InstructionImage(CommonConsts.Images.Settings.STOVELEVELS);
							StoreCurrentInstructions(iconPath: CommonConsts.Images.Settings.STOVELEVELS);
						} else if (m.Pic.Equals("2")) {
							_cookInstruction.InstructionImage(CommonConsts.Images.Settings.BUTTON_ON);
							StoreCurrentInstructions(iconPath: CommonConsts.Images.Settings.BUTTON_ON);
						} else {
							_cookInstruction.InstructionImage("");
							StoreCurrentInstructions(iconPath: "");
						}
					} else {
						_cookInstruction.InstructionImage("");
						StoreCurrentInstructions(iconPath: "");
					}
					// Gif "r" keeps the current animation. Other values must parse to a defined
					// AnimationID. The animation path is always stored, but visibility is switched
					// on only while the cook view shows.
					if (!string.IsNullOrWhiteSpace(m.Gif)) {
						// "r" is blinking animation!!
						if (m.Gif.Equals("r")) {
							// take the last Gif and repeat ... nothing to to
						} else {
							int actualSetID = 0;
							if (int.TryParse(m.Gif, out actualSetID) && Enum.IsDefined(typeof(AnimationID), (AnimationID)actualSetID)) {
								if (_cookInstruction.IsCookViewVisible) {
									_cookSetup.ControllerState.AnimationVisibility = true;
									_cookThermometer.AnimationVisibility(true);
								}

								var result = CommonConsts.Animations.CookAnimations.Where(a => a.Key == (AnimationID)actualSetID);
								if (result.Any()) {
									string anim = result.First().Value;
									_cookSetup.ControllerState.AnimationPath = anim;
									_cookThermometer.LoadAnimation(anim);
								}
							}
						}
					}
				} else {
					// Unknown IDs build a fallback such as "*" plus the logger text, then " to
					// level 5 in 30s" for PowerInfo 5 and TimeInfo 30. They are tracked as
					// controller message errors.
					_currentMessage = "*" + CookLogger.LookupMessages(om.MessageID);
					if (om.PowerInfo != null && om.PowerInfo > 0)
						_currentMessage += " to level " + om.PowerInfo;
					if (om.TimeInfo != null && om.TimeInfo > 0)
						_currentMessage += " in " + om.TimeInfo + "s";
					_cookInstruction.InstructionText(_currentMessage);
					StoreCurrentInstructions(text: _currentMessage);
					if (_cookInstruction.IsCookViewVisible) {
						_cookInstruction.InstructionVisibility(true);
						StoreCurrentInstructions(visibility: true);
					}

					if ((bool)TelladexRepository.Instance.AllowUsageStatistics) {
						Insights.Track(CommonConsts.Insights.TrackID.ERROR_CONTROLLER_MESSAGE, new Dictionary<string, string> {
							{CommonConsts.Insights.CONTROLLER_MESSAGE_ID, om.MessageID.ToString()},
							{CommonConsts.Insights.CONTROLLER_MESSAGE_LOGGER_TEXT, _currentMessage}
						});
					}
				}
			}

			// Any repeating alert from an earlier message stops before this message's alert is
			// decided.
			if (_repeatSound) {
				StopSoundRepeats();
			}

			// Commands and the two condensation-steam messages alert the user. In the background
			// this is a local notification with "<br/>" turned into newlines, plus a sound if
			// enabled. In the foreground outside the cook view, a popup opens whose OK acts as the
			// instruction button.
			if (om.MessageKind == UserMessageKind.Command || om.MessageID == (int)UserMessages.CondensSteamStart || om.MessageID == (int)UserMessages.CondensSteamPeriod) {
				if (!_cookInstruction.IsAppInForeground) {
	
					LocalNotification.Instance.Notify(LocalNotification.NotificationType.COOK_INSTRUCTION, 0,
						_currentMessage.Replace("<br/>", "\n"), CommonConsts.Sounds.ALERT);

					if ((NotifySoundKind)TelladexRepository.Instance.Sound == NotifySoundKind.SOUND) {
						if (silentWithButton) {
							InitSoundRepeats(CommonConsts.Sounds.ALERT);
						} else {
							_cookInstruction.PlaySound(CommonConsts.Sounds.ALERT);
						}
					}
				} else if (!_cookInstruction.IsCookViewVisible) {
					_currentPopUp = ActivePopUp.COOK_CONTROLLER_CMD;
					_cookInstruction.ShowPopup(_currentMessage, new I18nString(Texts.General.OK, "OK"), -1);
				}
			}
			// In the foreground, a message asking for sound either plays or repeats the alert when
			// sound is SOUND, and otherwise vibrates.
			if (_cookInstruction.IsAppInForeground) {
				if (om.PlaySound && (NotifySoundKind)TelladexRepository.Instance.Sound == NotifySoundKind.SOUND) {
					if (silentWithButton) {
						InitSoundRepeats(CommonConsts.Sounds.ALERT);
					} else {
						_cookInstruction.PlaySound(CommonConsts.Sounds.ALERT);
					}
				} else if (om.PlaySound) {
					_cookInstruction.Vibrate();
				}
			}
			DebugPrinter.WriteLine("HandleOrdinaryMessage " + om.MessageID + ": " + _currentMessage + ", TimeInfo: " + om.TimeInfo + ", PowerInfo: " + om.PowerInfo);
			// Remembered so that NotifyInstructionTextPressed can choose the image for the info
			// popup.
			_currentMessageID = (UserMessages)om.MessageID;
		}

		/// <summary>
		/// Shows the disconnect countdown and its popup, clears them on reconnection, and handles
		/// the soon-offline warning. The countdown text comes from the language message with the
		/// same ID, or from Globals.AdditionalField4 when there is none or it is blank.
		/// </summary>
		private void HandleConnectionMessage(object sender, GenericMessageEventArgs gm)
		{
			DebugPrinter.WriteLine("HandleConnectionMessage " + gm.MessageID + ": " + CookLogger.LookupConnectionMessages(gm.MessageID) + ", TimeInfo: " + gm.TimeInfo);
			if (gm.MessageID == (int)ConnectionMessages.Disconnected) {
				string counterDownMessage;
				var messageKind = DuroLib.Instance.CurrentLanguage.Messages.Where(x => x.ID == gm.MessageID);
				if (messageKind.Any()) {
					Message m = messageKind.First();
					if (!string.IsNullOrWhiteSpace(m.Text)) {
						counterDownMessage = m.Text;
					} else {
						counterDownMessage = DuroLib.Instance.CurrentLanguage.Globals.AdditionalField4;
					}
				} else {
					counterDownMessage = DuroLib.Instance.CurrentLanguage.Globals.AdditionalField4;
				}
				// The first Disconnected message with a positive time plays the disconnect sound:
				// in the background always, together with a notification, and in the foreground
				// only when sound is SOUND. It also opens the popup.
				if (gm.TimeInfo != null && gm.TimeInfo > 0) {
					if (!_bleCountDownStarted) {
						if (!_cookInstruction.IsAppInForeground) {
							_cookInstruction.PlaySound(CommonConsts.Sounds.DISCONNECT);
							LocalNotification.Instance.Notify(LocalNotification.NotificationType.COOK_HINT, 
							                                  0, DuroLib.Instance.CurrentLanguage.Globals.AdditionalField5.Replace("<br/>", "\n"), 
							                                  CommonConsts.Sounds.DISCONNECT);
						} else {
							if ((NotifySoundKind)TelladexRepository.Instance.Sound == NotifySoundKind.SOUND) {
								_cookInstruction.PlaySound(CommonConsts.Sounds.DISCONNECT);
							}
						}
						string formatted = Helpers.TextFormatter.Format(counterDownMessage, Helpers.TextFormatter.NiceTime(gm.TimeInfo, false));
						_currentPopUp = ActivePopUp.COOK_CONTROLLER_DISCONNECT_INFO;
						_cookInstruction.ShowPopup(formatted, new I18nString(Texts.General.OK, "OK"), 0);			
						_lastCountDownSeconds = gm.TimeInfo.Value;
					}
					// With 60 s, the first message opens the popup and stores 60, so this
					// comparison sees no change and does not reopen it. A following 55 reopens it
					// with the new time, as long as it is still the open popup.
					if (_currentPopUp == ActivePopUp.COOK_CONTROLLER_DISCONNECT_INFO)					
						if (_lastCountDownSeconds != gm.TimeInfo.Value) {
							string formatted = Helpers.TextFormatter.Format(counterDownMessage, Helpers.TextFormatter.NiceTime(gm.TimeInfo, false));
							_cookInstruction.ShowPopup(formatted, new I18nString(Texts.General.OK, "OK"), 0);	
						}
					_bleCountDownStarted = true;
					_cookThermometer.BluetoothCountDownTime(gm.TimeInfo);
					_cookThermometer.BluetoothCountDownVisibility(true);

					_cookSetup.ControllerState.BLECountDownSeconds = gm.TimeInfo == null ? 0 : gm.TimeInfo.Value;
					_cookSetup.ControllerState.BLECountDownVisibility = true;

					_lastCountDownSeconds = gm.TimeInfo.Value;
				}
			}
			// Only a countdown that was actually shown is hidden again with the connect sound. A
			// Connected message without a countdown changes nothing.
			if (gm.MessageID == (int)ConnectionMessages.Connected) {
				if (_bleCountDownStarted) {
					_bleCountDownStarted = false;
					_cookThermometer.BluetoothCountDownVisibility(false);
					_cookSetup.ControllerState.BLECountDownVisibility = false;
					_cookInstruction.PlaySound(CommonConsts.Sounds.CONNECT);
				}
			}
			// The countdown is set to zero, and the language text is shown if the message ID has a
			// non-blank one.
			if (gm.MessageID == (int)ConnectionMessages.SoonOffline) {
				_cookThermometer.BluetoothCountDownTime(0);
				_cookSetup.ControllerState.BLECountDownSeconds = 0;

				var messageKind = DuroLib.Instance.CurrentLanguage.Messages.Where(x => x.ID == gm.MessageID);
				if (messageKind.Any()) {
					Message m = messageKind.First();
					if (!string.IsNullOrWhiteSpace(m.Text)) {
						_cookInstruction.ShowPopup(m.Text, new I18nString(Texts.General.OK, "OK"), 0);
					} 
				} 

			}
		}

		/// <summary>
		/// Stops any repeating alert for every error message. NO_ERROR dismisses the error popup
		/// only if an error was pending and that popup is still the open one, so an open
		/// instruction popup stays. A real error records both IDs and shows text built as Title,
		/// "&lt;br/&gt;&lt;br/&gt;" and Body, or the logger's text as a fallback.
		/// </summary>
		private void HandleErrorMessage(object sender, GenericMessageEventArgs gm)
		{
			bool silentWithButton = true;
			StopSoundRepeats();
			DebugPrinter.WriteLine("HandleErrorMessage: " + CookLogger.LookupErrors(gm.MessageID));
			if (gm.MessageID == (int)Errorcodes.NO_ERROR) {
				if (_lastErrorID != Errorcodes.NO_ERROR) {
					if (_currentPopUp == ActivePopUp.COOK_CONTROLLER_ERROR) {
						_cookInstruction.DismissPopup();
						_currentPopUp = ActivePopUp.NONE;
					}
				}
				_lastErrorID = Errorcodes.NO_ERROR;
			} else {
				_currentErrorInstructionBody = "";
				_lastValidErrorID = (Errorcodes)gm.MessageID;
				_lastErrorID = _lastValidErrorID;

				string edlgTxt, edlgTitle;
				var errorMessageKind = DuroLib.Instance.CurrentLanguage.ErrorMessage.Where(x => x.ID == gm.MessageID);
				if (errorMessageKind.Any()) {
					ErrorMessage em = errorMessageKind.First();
					edlgTxt = em.Title + "<br/><br/>" + em.Body;
					edlgTitle = em.Title;
					_currentErrorInstructionBody = em.InstructionBody;

					// AdditionalField2 == "1" will blink (we ignore, blinking is now handled via "r" property in the Gif animation)
					if (em.AdditionalField2 == "0") {
						silentWithButton = false;
					}
				} else {
					edlgTxt = CookLogger.LookupErrors(gm.MessageID);
					edlgTitle = edlgTxt;
				}

				_currentPopUp = ActivePopUp.COOK_CONTROLLER_ERROR;
				// In the background the error sound plays whatever the sound setting, next to a
				// notification with the title. In the foreground it plays only when sound is
				// SOUND.
				if (!_cookInstruction.IsAppInForeground) {
					if (silentWithButton) {
						InitSoundRepeats(CommonConsts.Sounds.ERROR);
					} else {
						_cookInstruction.PlaySound(CommonConsts.Sounds.ERROR);
					}

					LocalNotification.Instance.Notify(LocalNotification.NotificationType.COOK_HINT, 0,
						edlgTitle.Replace("<br/>", "\n"), CommonConsts.Sounds.ERROR);

				} else { 
					if ((NotifySoundKind)TelladexRepository.Instance.Sound == NotifySoundKind.SOUND) {
						if (silentWithButton) {
							InitSoundRepeats(CommonConsts.Sounds.ERROR);
						} else {
							_cookInstruction.PlaySound(CommonConsts.Sounds.ERROR);
						}
					}
				}

				// Without an instruction body the popup has one OK button. With one, it offers
				// instructions, handled in NotifyPopUpNo, and fixed, handled in NotifyPopUpAccept.
				if (string.IsNullOrWhiteSpace(_currentErrorInstructionBody)) {
					_cookInstruction.ShowPopup(edlgTxt, new I18nString(Texts.General.OK, "OK"), -1);
				} else {
					_cookInstruction.ShowPopup(edlgTxt,
						new I18nString(Texts.General.Instructions, "ANLEITUNG"),
						new I18nString(Texts.General.Fixed, "BEHOBEN"));
				}
			}
		}

		/// <summary>
		/// Rounds the reported seconds up to a multiple of 30: 61 s gives ceil(2.03) × 30 = 90 s,
		/// and 60 s stays 60. Outside the COOK phase the field is first set to the controller's
		/// estimate. The view is refreshed only if the rounded value differs from what is stored.
		/// </summary>
		private void HandleCookTimeEvent(object sender, TimeNotificationEventArgs t)
		{
			DebugPrinter.WriteLine("HandleCookTimeEvent: " + t.Time_sec);
			int rounded = (int)(Math.Ceiling(t.Time_sec / 30d) * 30d);
			TimeSpan actualSeconds = new TimeSpan(0, 0, rounded);

			if (_cookSetup.ControllerState.CurrentPhase != CookPhase.COOK) {
				_cookSetup.ControllerState.CurrentCookTime = _controller.EstimateCookTime();
			}

			if (_cookSetup.ControllerState.CurrentCookTime != actualSeconds) {
				_cookSetup.ControllerState.CurrentCookTime = actualSeconds;	
				_cookThermometer.TimeUpdate(_cookSetup);
			}
		}

		private void HandleTotalTimeEvent(object sender, TimeNotificationEventArgs t)
		{
			DebugPrinter.WriteLine("HandleTotalTimeEvent: " + t.Time_sec);
		}

		/// <summary>
		/// Same rounding as cook time. The value is stored only during HEATUP, and the view is
		/// refreshed only when the stored value changed.
		/// </summary>
		private void HandleHeatUpTimeEvent(object sender, TimeNotificationEventArgs t)
		{
			DebugPrinter.WriteLine("HandleHeatUpTimeEvent: " + t.Time_sec);
			int rounded = (int)(Math.Ceiling(t.Time_sec / 30d) * 30d);
			TimeSpan actualSeconds = new TimeSpan(0, 0, rounded);
			TimeSpan oldSeconds = _cookSetup.ControllerState.CurrentHeatUpTime;
			if (_cookSetup.ControllerState.CurrentPhase == CookPhase.HEATUP) {
				_cookSetup.ControllerState.CurrentHeatUpTime = actualSeconds;
			}
			if (oldSeconds != _cookSetup.ControllerState.CurrentHeatUpTime) {
				_cookThermometer.TimeUpdate(_cookSetup);
			}
		}

		/// <summary>
		/// Same pattern as the cook time, for the cooling time during the COOL phase, using
		/// EstimateCoolTime outside it.
		/// </summary>
		private void HandleSteamTimeEvent(object sender, TimeNotificationEventArgs t)
		{
			DebugPrinter.WriteLine("HandleSteamTimeEvent: " + t.Time_sec);
			int rounded = (int)(Math.Ceiling(t.Time_sec / 30d) * 30d);
			TimeSpan actualSeconds = new TimeSpan(0, 0, rounded);

			if (_cookSetup.ControllerState.CurrentPhase != CookPhase.COOL) {
				_cookSetup.ControllerState.CurrentCoolingTime = _controller.EstimateCoolTime();
			}

			if (_cookSetup.ControllerState.CurrentCoolingTime != actualSeconds) {
				_cookSetup.ControllerState.CurrentCoolingTime = actualSeconds;
				_cookThermometer.TimeUpdate(_cookSetup);
			}
		}

		private void HandleNextInteractionTimeEvent(object sender, TimeNotificationEventArgs t)
		{
			DebugPrinter.WriteLine("HandleNextInteractionTimeEvent: " + t.Time_sec);
		}

		/// <summary>
		/// Shows the smoothed temperature. Past the heat-up states it is always shown. Up to
		/// heat-up, values of 40 °C or less show the heating animation instead. The stored value is
		/// updated in every case.
		/// </summary>
		private void HandleTemperatureEvent(object sender, TemperatureNotificationEventArgs temp)
		{
			DebugPrinter.WriteLine("HandleTemperatureEvent: " + temp.Temperature);
			float smoothTemp = SmoothTemperature(temp.Temperature);
			DebugPrinter.WriteLine("smoothtemp: " + smoothTemp);
			if (_currentControllerState > DM_State.HeatUp_Phase) {
				_cookThermometer.CurrentTemperature(smoothTemp, true);
			} else {
				if (smoothTemp > 40) {
					_cookThermometer.CurrentTemperature(smoothTemp, true);
				} else {
					_cookThermometer.StartHeatingAnimation();
				}
			}
			_cookSetup.ControllerState.CurrentTemperature = smoothTemp;
		}

		private void HandlePercentEvent(object sender, PercentNotificationEventArgs pro)
		{
			DebugPrinter.WriteLine("HandlePercentEvent: " + pro.Percent);
			_cookThermometer.Progress(pro.Percent);
		}

		/// <summary>
		/// Maps controller states to phases by enum order: up to HeatUp_Phase is HEATUP, below
		/// SteamPhase is COOK, and up to SteamPhaseEnding is COOL. Later states leave the phase
		/// unchanged. Terminate finishes the UI, calls StopCook, shows the after-cooking view for
		/// visible recipe cooks and tracks the finish.
		/// </summary>
		private void HandleStateNotificationEvent(object sender, ControlStateNotificationEventArgs st)
		{
			DebugPrinter.WriteLine("HandleStateNotificationEvent: " + st.State.ToString());
			_currentControllerState = st.State;

			if (_currentControllerState <= DM_State.HeatUp_Phase) {
				_cookSetup.ControllerState.CurrentPhase = CookPhase.HEATUP;
				_cookThermometer.CurrentPhase(CookPhase.HEATUP);
			} else if (_currentControllerState < DM_State.SteamPhase) {
				_cookSetup.ControllerState.CurrentPhase = CookPhase.COOK;
				_cookThermometer.CurrentPhase(CookPhase.COOK);
			} else if (_currentControllerState <= DM_State.SteamPhaseEnding) {
				_cookSetup.ControllerState.CurrentPhase = CookPhase.COOL;
				_cookThermometer.CurrentPhase(CookPhase.COOL);
			}

			if (st.State == DM_State.Terminate) {
				if (_cookInstruction != null) {
					_cookInstruction.CookEnd();
					_cookInstruction.CookFinish();
				}
				StopCook();
				if (_cookInstruction != null && _cookInstruction.IsCookViewVisible && _cookSetup.Kind == CookKind.RECIPE) {
					_cookInstruction.ShowCookProcessAfter();
				}
				if ((bool)TelladexRepository.Instance.AllowUsageStatistics) {
					if (_cookSetup.Kind == CookKind.MANUAL) {
						Insights.Track(CommonConsts.Insights.TrackID.FINISH_COOK,
							new Dictionary<string,string> { 
								{CommonConsts.Insights.COOK_ITEM_ID, ((int)CookKind.MANUAL).ToString()},
								{CommonConsts.Insights.COOK_ITEM_NAME, CookKind.MANUAL.ToString()}
							});
					} else {
						Insights.Track(CommonConsts.Insights.TrackID.FINISH_COOK,
							new Dictionary<string,string> { 
								{CommonConsts.Insights.COOK_ITEM_ID, _cookSetup.CookItem.ID},
								{CommonConsts.Insights.COOK_ITEM_NAME, _cookSetup.CookItem.Caption}
							});
					}
				}
			}
		}

		#endregion


		#region PopUp


		/// <summary>
		/// Each Show* method sets _currentPopUp before showing, so the answer is routed correctly.
		/// Without an instruction UI, nothing is shown and the state stays as it was.
		/// </summary>
		private void ShowConnectingPopup()
		{
			if (_cookInstruction != null) {
				_currentPopUp = ActivePopUp.BLE_CONNECTING;
				_cookInstruction.ShowPopupWithActivityIndication(
					new I18nString(Texts.General.Messages.BLEConnecting, "Verbindung wird aufgebaut..."),
					new I18nString(Texts.General.Cancel, "Abbrechen"), true);
			}
		}

		private void ShowBLETimeoutPopup()
		{
			if (_cookInstruction != null) {
				_currentPopUp = ActivePopUp.BLE_CONNECT_TIMEOUT;
				_cookInstruction.ShowPopup(
					new I18nString(Texts.General.Messages.DeviceNotFound, "Telladex konnte nach mehreren Versuchen nicht gefunden werden. Möchten Sie die Suche fortsetzen?"),
					new I18nString(Texts.General.NoButton, "NEIN"),
					new I18nString(Texts.General.YesButton, "JA"));
			}
		}

		/// <summary>
		/// First throws if CookAnimations has no OFFLINEBUTTON entry.
		/// </summary>
		private void ShowScanningPopup()
		{
			if (_cookInstruction != null) {
				var result = CommonConsts.Animations.CookAnimations.Where(a => a.Key == AnimationID.OFFLINEBUTTON);
				string offlineAnim = result.First().Value;
				_currentPopUp = ActivePopUp.BLE_SCAN;
				_cookInstruction.ShowPopupWithImage(
					new I18nString(Texts.General.Messages.SearchDevice, "Es wird nach einem Telladex gesucht, bitte warten..."),
					offlineAnim,
					new I18nString(Texts.General.Cancel, "Abbrechen"));
			}
		}

		/// <summary>
		/// Names are listed in AvailableSettings order, matching the index NotifyChosenPotSize
		/// reads back, and the current setting is preselected.
		/// </summary>
		private void ShowPotSizeChoosePopup()
		{
			if (_cookInstruction != null) {
				_currentPopUp = ActivePopUp.BLE_POT_CHOOSE;
				List<KeyValuePair<string, I18nString>> settings = TelladexRepository.Instance.Potsize.AvailableSettings.ToList();
				List<string> names = new List<string>();
				foreach (KeyValuePair<string, I18nString> s in settings) {
					names.Add(s.Value);
				}
				_cookInstruction.ShowPopupPotSizePicker(
					new I18nString(Texts.General.Messages.ChoosePotSize, "Bitte wählen Sie eine Topfgrösse aus (siehe Bodenlogo):"),
					new I18nString(Texts.General.OK, "OK"),
					names,
					TelladexRepository.Instance.Potsize.CurrentSelectedSetting);
			}
		}

		/// <summary>
		/// Skipped while the rename popup is already open, so repeated scan stops do not reopen it.
		/// The proposed name has the same format as the default used for a blank entry.
		/// </summary>
		private void ShowBLERename(BLEDevice discovered)
		{
			if (_cookInstruction != null && _currentPopUp != ActivePopUp.BLE_RENAME) {
				_autoReconnectBLE = true;
				_currentPopUp = ActivePopUp.BLE_RENAME;
				_newDevice = discovered;
				_cookInstruction.ShowPopupBLEDeviceRename(
					new I18nString(Texts.General.Messages.FoundNewDevice, "Neues Gerät gefunden"),
					new I18nString(Texts.General.Messages.FoundNewDeviceRename, "Bitte geben Sie dem Gerät einen Namen"),
					new I18nString(Texts.General.OK, "OK"),
					_newDevice.PeripheralName + " " + (TelladexRepository.Instance.StoredDevices.Count + 1).ToString());
			}
		}

		/// <summary>
		/// Leaves _currentPopUp unchanged, so a later answer is routed by whatever popup was
		/// recorded before.
		/// </summary>
		private void ShowBLEOffPopUp()
		{
			if (_cookInstruction != null) {
				_cookInstruction.ShowPopup(
					new I18nString(Texts.General.Messages.BLEOff, "Bluetooth ist ausgeschaltet, um eine Verbindung mit dem Telladex aufzubauen müssen Sie Bluetooth im iOS Control Center aktivieren!"),
					new I18nString(Texts.General.OK, "OK"), -1);
			}
		}

		#endregion

		#region helper

		/// <summary>
		/// Ends the session, then resets the animation to COOKSTART in both the state and the view,
		/// and tells the UI. It expects the setup, thermometer and instruction objects set by
		/// StartCook.
		/// </summary>
		private void EarlyCookAbort()
		{
			StopCook();
			var result = CommonConsts.Animations.CookAnimations.Where(a => a.Key == AnimationID.COOKSTART);
			string initAnim = result.First().Value;
			_cookSetup.ControllerState.AnimationPath = initAnim;
			_cookThermometer.LoadAnimation(initAnim);
			_cookInstruction.CookAbort();
		}

		/// <summary>
		/// Piecewise linear remap around the target T. From T-20 to T values are unchanged, T to
		/// T+5 is squeezed to T to T+3, and T+5 to T+10 is stretched to T+3 to T+10. Values outside
		/// that range pass through. For T = 100, 102.5 becomes 101.5 and 107 becomes 103 + 2 × 7 /
		/// 5 = 105.8. The pieces meet at the boundaries, so overlapping endpoints give the same
		/// value.
		/// </summary>
		private float SmoothTemperature(float controllerTemp)
		{
			float smoothTemp = controllerTemp;
			float inputtemp = controllerTemp;

			float zieltemp = _controller.ProcessData.CookTemp_C;
			float x1 = zieltemp - 20;
			float y1 = zieltemp - 20;
			float x2 = zieltemp;
			float y2 = zieltemp;
			float x3 = zieltemp + 5;
			float y3 = zieltemp + 3;
			float x4 = zieltemp + 10;
			float y4 = zieltemp + 10;

			if (x1 <= inputtemp && inputtemp <= x2) {
				smoothTemp = y1 + (inputtemp - x1) * (y2 - y1) / (x2 - x1);
			}
			if (x2 <= inputtemp && inputtemp <= x3) {
				smoothTemp = y2 + (inputtemp - x2) * (y3 - y2) / (x3 - x2);
			}
			if (x3 <= inputtemp && inputtemp <= x4) {
				smoothTemp = y3 + (inputtemp - x3) * (y4 - y3) / (x4 - x3);
			}
			return smoothTemp;
		}

		/// <summary>
		/// Levels 1 to 3 return their localized names. Null or any other level returns an empty
		/// string.
		/// </summary>
		private string GetGasLevel(int? i)
		{
			if (i != null) {
				switch ((int)i) {
					case 1:
						return new I18nString(Texts.CookSettings.GasStoveLevels.Low, "Low");
					case 2:
						return new I18nString(Texts.CookSettings.GasStoveLevels.Mid, "Mid");
					case 3:
						return new I18nString(Texts.CookSettings.GasStoveLevels.High, "High");
				}
			}
			return "";
		}

		/// <summary>
		/// Cancels the previous loop's token before creating a new source, so at most one loop
		/// keeps running. The loop plays, then waits 10 s. Cancelling the wait throws, and the
		/// empty catch ends the loop quietly.
		/// </summary>
		private void InitSoundRepeats(string soundPath)
		{
			_repeatSound = true;

			if (_repeatSoundCanceler != null) {
				_repeatSoundCanceler.Cancel();
			}
			_repeatSoundCanceler = new CancellationTokenSource();
			var token = _repeatSoundCanceler.Token;

			Task.Factory.StartNew(async () => {
				try {
					while (_repeatSound && !token.IsCancellationRequested) {
						_cookInstruction.PlaySound(soundPath);
						await Task.Delay(10000, token);
					}
				} catch (Exception) {
				}
			});
		}

		/// <summary>
		/// Clears the flag and cancels the current wait, stopping the loop at once. Clearing the
		/// flag alone would let the current 10 s wait finish first.
		/// </summary>
		private void StopSoundRepeats()
		{
			_repeatSound = false;
			if (_repeatSoundCanceler != null) {
				_repeatSoundCanceler.Cancel();
			}
		}

		#endregion

		/// <summary>
		/// Without an active controller, a separate one is created through PrepareCookController
		/// only to read the limit. CurrentTempMax does the same.
		/// </summary>
		public int CurrentTempMin {
			get {
				if (_controller == null) {
					var tempController = PrepareCookController.GetController();
					return tempController.TemperatureSettingMin;
				} else {
					return _controller.TemperatureSettingMin;
				}
			}
		}

		public int CurrentTempMax {
			get {
				if (_controller == null) {
					var tempController = PrepareCookController.GetController();
					return tempController.TemperatureSettingMax;
				} else {
					return _controller.TemperatureSettingMax;
				}
			}
		}
	}
}
