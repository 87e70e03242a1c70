/*
 * Runs as an Android service that receives cook-process callbacks from Cook.Instance through
 * ICookInstruction and ICookThermometer. It relays each one as a local broadcast on the
 * COOK_SERVICE_INTENT action, with a CMD code and PARAM_0, PARAM_1 extras. It also keeps one
 * foreground notification in a Normal (phase and time), Instruction (big text with an optional OK
 * action) or Error state. The CookActive handler starts and stops foreground mode.
 * CookProcessVisibility, fed by the cook screen, decides whether popups are sent now or held back,
 * and can start or stop the cook. The OK action returns as a system broadcast to the nested
 * Receiver.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Media;
using Android.Text;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Telladex.Core.Cooking;
using System.Collections.Generic;
using Telladex.Core;
using Telladex.Core.Utils;
using static Telladex.Communication.BLEManager;
using Telladex.Models;
using Telladex.Helpers;
using Telladex.Core.I18n;

namespace SolbeNor
{
	[Service]
	public class CookService : Service, ICookInstruction, ICookThermometer
	{
		/// <summary>
		/// Action of every local broadcast this service sends; receivers tell commands apart by the
		/// INTENT_CMD extra and read arguments from INTENT_PARAM_PREFIX plus an index, such as
		/// PARAM_0 and PARAM_1.
		/// </summary>
		public const string INTENT = "COOK_SERVICE_INTENT";
		/// <summary>
		/// Action of the system broadcast fired by the notification's OK button and handled by
		/// Receiver.
		/// </summary>
		public const string INTENT_INSTRUCTION_NOTIFICATION = "COOK_SERVICE_INTENT_INSTRUCTION_BUTTON";
		public const string INTENT_CMD = "CMD";
		public const string INTENT_PARAM_PREFIX = "PARAM_";

		/// <summary>
		/// All notification states share this one ID, so each StartForeground call replaces the
		/// shown notification instead of adding another.
		/// </summary>
		private const int NOTIFICATION_ID_STICKY = 1;

		/// <summary>
		/// Set by CookProcessVisibility; decides whether popups are broadcast at once or held in
		/// _missedPopUpIntent, and is what IsCookViewVisible and IsAppInForeground report.
		/// </summary>
		private bool _processFragVisible = false;
		/// <summary>
		/// Set by CookAbort and cleared when a cook becomes active; while set,
		/// CookProcessVisibility(false) does not call StopCook.
		/// </summary>
		private bool _cookAbort = false;
		/// <summary>
		/// Mirrors the last ButtonVisibility call and decides whether the instruction notification
		/// carries the OK action.
		/// </summary>
		private bool _showActionButtons = false;

		private CookServiceBinder _binder;

		// Notfication UI elements
		private Bitmap _bmpBigIcon;
		private string _notificationTitle;
		private Receiver _receiver;
		/// <summary>
		/// Starts as Normal (value 0); ForegroundNotification checks it so an Instruction
		/// notification is not overwritten.
		/// </summary>
		private NotificationType _currentNotificationType;

		/// <summary>
		/// For persisting missing PopUp messages while CookActivity isn't visible yet.
		/// </summary>
		private Intent _missedPopUpIntent = null;

		private EventHandler<bool> _cookActiveHandler;

		public CookService()
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();

			((AndroidLocalNotification)LocalNotification.Instance).CookService = this;

			_receiver = new Receiver();

			IntentFilter intentFilter = new IntentFilter();
			intentFilter.AddAction(INTENT_INSTRUCTION_NOTIFICATION);
			// Registered on the service's context and removed in OnDestroy; it only reacts to the
			// OK-button action.
			RegisterReceiver(_receiver, intentFilter);

			// The notification icon and title must be loaded before the first Normal notification
			// is built. Losing the cook drops the foreground state and removes the notification.
			// Kept to be removed in OnDestroy, as Cook outlives the service.
			Cook.Instance.CookActive += _cookActiveHandler = (object sender, bool e) =>
			{
				if (e)
				{
					_cookAbort = false;
					LoadNotificationIcon();
					ForegroundNotification(NotificationType.Normal);
				}
				else
				{
					StopForeground(true);
				}
			};
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			// Sticky asks Android to recreate the service after it is killed; the intent itself is
			// not read.
			return StartCommandResult.Sticky;
		}

		private void LoadNotificationIcon()
		{
			// The previous bitmap is disposed first, because each cook activation loads a new one.
			if (_bmpBigIcon != null) _bmpBigIcon.Dispose();

			// SINGLE and RECIPE use the cook item's icon and caption; MANUAL and any unlisted kind
			// reach the default branch and use the manual-cooking background image and text, both
			// at 128 by 128.
			switch (Cook.Instance.CookSetup.Kind)
			{
				case CookKind.SINGLE:
				case CookKind.RECIPE:
					_bmpBigIcon = Utils.LoadDuroImgNotification(Cook.Instance.CookSetup.CookItem.IconPath, new Point(128, 128));
					_notificationTitle = Cook.Instance.CookSetup.CookItem.Caption;
					break;
				default:
				case CookKind.MANUAL:
					_bmpBigIcon = Utils.LoadDuroImgNotification(DuroLib.Instance.BackgroundImageManualCooking, new Point(128, 128));
					_notificationTitle = Texts.General.CookManualVerbose();
					break;
			}
		}

		/// <summary>
		/// CookActivity is visible or invisible, this affects the ForegroundNotification intent.
		/// </summary>
		public void CookProcessVisibility(bool v)
		{
			_processFragVisible = v;

			// It means, that the frgmeent has been killed, but service not (orientation ... )
			if (!Cook.Instance.CookProcessActive)
			{
				// With no cook process active, becoming visible restarts the cook with this
				// service as both instruction and thermometer target, using the setup held by
				// PresentedCookItem. Becoming invisible stops the cook unless CookAbort was called
				// since the last activation.
				if (_processFragVisible)
				{
					Cook.Instance.StartCook(this, this, PresentedCookItem.Instance.Setup);
				}
				else if (!_cookAbort)
				{
					Cook.Instance.StopCook();
				}
			}
			// Only one held popup exists. It is cleared before sending so a later call does not
			// resend it. It is then broadcast 100 ms later on a pool task, whether the screen
			// became visible or hidden.
			if (_missedPopUpIntent != null)
			{
				var localIntent = _missedPopUpIntent;
				_missedPopUpIntent = null;
				Task.Factory.StartNew(async () =>
				{
					await Task.Delay(100);
					LocalBroadcastManager.GetInstance(this).SendBroadcast(localIntent);
				});
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			// Undoes the registration and event subscription from OnCreate; the handler captures
			// this service, so leaving it on Cook.Instance would keep reaching a destroyed
			// service.
			if (_receiver != null) UnregisterReceiver(_receiver);
			Cook.Instance.CookActive -= _cookActiveHandler;
		}

		//IBinder Interface, diret binding, but news come by intent
		public override IBinder OnBind(Intent intent)
		{
			// A new binder holding this service is made on each bind.
			_binder = new CookServiceBinder(this);
			return _binder;
		}

		#region Notification

		public void ErrorNotification(string text)
		{
			// Blank or null text is dropped here. Otherwise the Error notification is shown,
			// unless an Instruction notification is current, because keepInstruction stays true.
			if (!string.IsNullOrWhiteSpace(text))
			{
				ForegroundNotification(NotificationType.Error, text);
			}
		}

		/// <summary>
		/// Each get builds a fresh builder, so callers can add text and style without affecting
		/// later notifications.
		/// </summary>
		private NotificationCompat.Builder CookNotification
		{
			get
			{
				var intent = new Intent(this, typeof(CookActivity));
				intent.SetFlags(ActivityFlags.SingleTop);
				intent.PutExtra(CookActivity.INTENT_SHOW_PROCESS, true);
				intent.PutExtra(CookActivity.INTENT_LOAD_CURRENT_COOKED_ITEM, true); // Can be necessary; if underlaying CookSetup vanished (Orientation, etc..)
				// Request code 0 with UpdateCurrent reuses one PendingIntent and replaces its
				// extras each time.
				var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);

				var c = Resources.GetColor(Resource.Color.details_background);
				// Packs the resource colour as 0xRRGGBB without alpha; for example R=0x12, G=0x34,
				// B=0x56 gives 0x123456.
				int color = (c.R << 16) + (c.G << 8) + c.B;

				return new NotificationCompat.Builder(this)
				.SetContentIntent(pendingIntent)
				.SetPriority((int)NotificationPriority.Max)
				.SetContentTitle(_notificationTitle)
				.SetColor(color)
				.SetLargeIcon(_bmpBigIcon)
				.SetSmallIcon(Resource.Drawable.icon);
			}
		}
				
		private void ForegroundNotification(NotificationType t, string text = "", bool keepInstruction = true)
		{
			// Only ForegroundInstructionNotification and InstructionVisibility pass
			// keepInstruction false. Every other caller, including ErrorNotification, TimeUpdate,
			// CurrentPhase and the CookActive handler, is ignored while an Instruction
			// notification is current.
			if (_currentNotificationType == NotificationType.Instruction && keepInstruction)
			{
				// something else whould overwrite the instruction text.. -> don't do this
				return;
			}

			// The type is recorded before building, so an Error call with blank text still becomes
			// current even though nothing new is shown.
			_currentNotificationType = t;

			switch (t)
			{
				case NotificationType.Normal: // Called over StopCook() and SendControllerState()
					{
					string h = "";
					string m = "";
					string phase = "";
					// The phase picks both the label and which time to format; for COOK the text
					// is the Cook label, a comma, then the cook time as h:m. Any other phase
					// leaves all three strings empty, giving ", :".
					switch (Cook.Instance.CookSetup.ControllerState.CurrentPhase)
					{
						case CookPhase.HEATUP:
							phase = Texts.General.HeatUp();
							TextFormatter.ShortTime(Cook.Instance.CookSetup.ControllerState.CurrentHeatUpTime, out h, out m);
							break;
						case CookPhase.COOK:
							phase = Texts.General.Cook();
							TextFormatter.ShortTime(Cook.Instance.CookSetup.ControllerState.CurrentCookTime, out h, out m);
							break;
						case CookPhase.COOL:
							phase = Texts.General.Cool();
							TextFormatter.ShortTime(Cook.Instance.CookSetup.ControllerState.CurrentCoolingTime, out h, out m);
							break;
					}

					var builder = CookNotification.SetContentText(phase + ", " + h + ":" + m);
					// StartForeground with the same ID both enters foreground mode and updates the
					// shown notification.
					StartForeground(NOTIFICATION_ID_STICKY, builder.Build());
						break;
						}
				case NotificationType.Instruction: // Called from cook instruction button
					ForegroundNotificationBig(text);
					break;
				case NotificationType.Error:
					if (!string.IsNullOrWhiteSpace(text))
					{
						// Error text is treated as HTML and rendered through Html.FromHtml.
						var builder = CookNotification.SetContentText(Html.FromHtml(text));
						StartForeground(NOTIFICATION_ID_STICKY, builder.Build());
					}
					break;
			}
		}

		private void ForegroundInstructionNotification(string s)
		{
			// An empty string clears the instruction and brings back the Normal notification; both
			// branches bypass the Instruction guard.
			if (s != "")
			{
				ForegroundNotification(NotificationType.Instruction, s, false);
			}
			else
			{
				ForegroundNotification(NotificationType.Normal, "", false);
			}
		}

		private void ForegroundNotificationBig(string text)
		{
			// When no cook process is active, the icon and title are reloaded from the current
			// CookSetup before the builder reads them.
			if (!Cook.Instance.CookProcessActive)
			{
				LoadNotificationIcon();
			}

			// The same HTML text fills both the collapsed line and the expanded BigTextStyle body.
			var cb = CookNotification.SetContentText(Html.FromHtml(text))
				.SetStyle(new NotificationCompat.BigTextStyle().BigText(Html.FromHtml(text)).SetBigContentTitle(_notificationTitle));

			if (_showActionButtons)
			{
				// Tapping OK sends INTENT_INSTRUCTION_NOTIFICATION as a system broadcast, which
				// Receiver turns into Cook.Instance.NotifyInstructionButtonPressed.
				var i = new Intent(INTENT_INSTRUCTION_NOTIFICATION);
				var okIntent = PendingIntent.GetBroadcast(this, 0, i, 0);

				cb = cb.AddAction(0, Texts.General.OK(), okIntent);
				// When the cook screen is not visible, the notification is made public and raised
				// to maximum priority.
				if (!IsCookViewVisible)
				{
					cb.SetVisibility(NotificationCompat.VisibilityPublic);
					cb.SetPriority(NotificationCompat.PriorityMax);
				}
			}
			StartForeground(NOTIFICATION_ID_STICKY, cb.Build());
		}
		#endregion

		#region ICookInstruction

		// Basic / Layout Elements of Cook Instruction Fragment
		public void InstructionVisibility(bool visibility)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.INSTRUCTION_VISIBILITY);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, visibility);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);

			// Hiding instructions clears the Instruction state during a cook (after it, the
			// notification stays gone). Showing them changes nothing until InstructionText arrives.
			if (!visibility && Cook.Instance.CookProcessActive)
			{ // if added -> overwritten by InstructionText()
				ForegroundNotification(NotificationType.Normal, "", false);
			}
		}

		public void InstructionText(string text)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.TEXT);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, text);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			// Also updates the notification: non-empty text shows it as an Instruction, and empty
			// text returns to Normal.
			ForegroundInstructionNotification(text);
		}

		public void InstructionTextWithTrailingImage(string text, string path)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.TEXT_WITH_TRAILING_IMAGE);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, text);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, path);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			// Only the text reaches the notification; the image path goes to the screen alone.
			ForegroundInstructionNotification(text);
		}

		public void InstructionImage(string path)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.IMAGE);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, path);
			// Leaves the notification unchanged; only the screen receives the image.
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void ButtonVisibility(bool visible) 
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.BUTTON_VISIBILITY);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, visible);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);

			// Stored after the broadcast and applied the next time the instruction notification is
			// built.
			_showActionButtons = visible;
		}

		public void ButtonText(string text)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.BUTTON_TEXT);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, text);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		/// <summary>
		/// Any failure, such as a missing raw resource, is swallowed, so the sound is skipped. The
		/// player is stopped and released on completion, or released on the failure.
		/// </summary>
		public void PlaySound(string path)
		{
			MediaPlayer mp = null;
			try
			{
				mp = new MediaPlayer();
				mp.SetAudioStreamType(Android.Media.Stream.Notification);
				// The path is a raw resource name resolved to a URI, and the sound plays on the
				// notification stream.
				mp.SetDataSource(Android.App.Application.Context, ResourceGen.GetRawResourceUriByName(path));
				// Each player stops and releases itself through the event sender, so no reference
				// is kept here.
				mp.Completion += (object sender, EventArgs e) => {
					var localMediaPlayer = sender as MediaPlayer;
					localMediaPlayer.Stop();
					localMediaPlayer.Release();
				};
				mp.Prepare();
				mp.Start();
			}
			catch (Exception)
			{
				if (mp != null) mp.Release();
			}
		}

		public void Vibrate()
		{
		}
		#endregion

		#region PopUp
		/// <summary>
		/// Popup calls share one pattern. If the cook screen is visible they broadcast at once;
		/// otherwise the intent replaces any held one in _missedPopUpIntent and goes out with the
		/// next CookProcessVisibility call. Only the most recent hidden popup survives. The id
		/// defaults to -1 and goes in PARAM_2.
		/// </summary>
		public void ShowPopup(string message, string buttonText, int id = -1)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.POP_UP);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, message);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, buttonText);
			intent.PutExtra(INTENT_PARAM_PREFIX + 2, id);

			if (_processFragVisible)
			{
				LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			}
			else
			{
				_missedPopUpIntent = intent;
			}
		}

		public void ShowPopup(string message, string buttonLeftText, string buttonRightText)
		{
			var intent = new Intent(INTENT);
			// The left and right button texts go in PARAM_1 and PARAM_2 under their own command.
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.POP_UP_LEFT_RIGHT);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, message);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, buttonLeftText);
			intent.PutExtra(INTENT_PARAM_PREFIX + 2, buttonRightText);
			if (_processFragVisible)
			{
				LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			}
			else
			{
				_missedPopUpIntent = intent;
			}
		}

		public void ShowPopupWithImage(string message, string path, string buttonText)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.POP_UP_IMAGE);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, message);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, path);
			intent.PutExtra(INTENT_PARAM_PREFIX + 2, buttonText);
			if (_processFragVisible)
			{
				LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			}
			else
			{
				_missedPopUpIntent = intent;
			}
		}

		public void ShowPopupWithActivityIndication(string message, string buttonText, bool sticky = false) {

			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.POP_UP_ACTIVITY_INDICATION);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, message);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, buttonText);
			// The sticky flag goes to the screen as PARAM_2.
			intent.PutExtra(INTENT_PARAM_PREFIX + 2, sticky);
			if (_processFragVisible)
			{
				LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			}
			else
			{
				_missedPopUpIntent = intent;
			}
		}

		public void ShowPopupVolumeSlider(string message, string buttonText)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.POP_UP_VOLUME_SLIDER);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, message);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, buttonText);
			if (_processFragVisible)
			{
				LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			}
			else
			{
				_missedPopUpIntent = intent;
			}
		}

		public void ShowPopupBLEDeviceRename(string title, string message, string buttonText, string oldName)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.POP_UP_BLE_RENAME);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, title);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, message);
			intent.PutExtra(INTENT_PARAM_PREFIX + 2, buttonText);
			intent.PutExtra(INTENT_PARAM_PREFIX + 3, oldName);
			if (_processFragVisible)
			{
				LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			}
			else
			{
				_missedPopUpIntent = intent;
			}
		}

		public void ShowPopupBLEDevicePicker(string message, string buttonText, List<string> names, int preSelect)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.POP_UP_BLE_DEVICE_PICKER);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, message);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, buttonText);
			// Names go as a string ArrayList in PARAM_2, with preSelect in PARAM_3.
			intent.PutStringArrayListExtra(INTENT_PARAM_PREFIX + 2, names);
			intent.PutExtra(INTENT_PARAM_PREFIX + 3, preSelect);
			if (_processFragVisible)
			{
				LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			}
			else
			{
				_missedPopUpIntent = intent;
			}
		}

		public void ShowPopupPotSizePicker(string message, string buttonText, List<string> sizes, int preSelect)
		{
			var intent = new Intent(INTENT);
			// Sent under POP_UP_PAN_SIZE_PICKER, with the sizes as a string ArrayList and
			// preSelect in PARAM_3.
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.POP_UP_PAN_SIZE_PICKER);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, message);
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, buttonText);
			intent.PutStringArrayListExtra(INTENT_PARAM_PREFIX + 2, sizes);
			intent.PutExtra(INTENT_PARAM_PREFIX + 3, preSelect);
			if (_processFragVisible)
			{
				LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			}
			else
			{
				_missedPopUpIntent = intent;
			}
		}

		public void ShowCookProcessAfter()
		{
			// Unlike the popups, this and DismissPopup broadcast at once, even while the screen is
			// hidden.
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.SHOW_COOK_PROCESS_AFTER);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void DismissPopup()
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.DISMISS_POPUP);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}
		#endregion

		#region MetaBehavior
		public void CookEnd()
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.END);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void CookFinish()
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.FINISH);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void CookAbort()
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)InstructionCookIntentCommands.ABORT);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);

			// Set after the broadcast; it keeps CookProcessVisibility(false) from calling StopCook
			// until the next cook becomes active.
			_cookAbort = true;
		}

		public float CurrentOutputAudioVolume()
		{
			var am = (AudioManager)GetSystemService(AudioService);
			// Returns the notification stream's volume as a fraction of its maximum; 5 of 15 gives
			// about 0.33.
			return (float)am.GetStreamVolume(Android.Media.Stream.Notification) / (float)am.GetStreamMaxVolume(Android.Media.Stream.Notification);
		}

		public bool IsAppInForeground
		{
			get
			{
				// Reports cook-screen visibility, not the whole app's state.
				return IsCookViewVisible;
			}
		}
		
		public bool IsCookViewVisible
		{
			get {
				return _processFragVisible;
			}
		}

		#endregion

		// CookThermometer
		public void TimeUpdate(CookSetup setup)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.TIME_UPDATE);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			// Rebuilds the Normal notification from Cook.Instance times; this is skipped while an
			// Instruction notification is current.
			ForegroundNotification(NotificationType.Normal);
		}

		public void CurrentPhase(Telladex.Core.Cooking.CookPhase phase)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.CURRENT_PHASE);
			// The phase travels as its int value; the notification rebuild reads the phase again
			// from Cook.Instance.
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, (int)phase);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
			ForegroundNotification(NotificationType.Normal);
		}

		public void Progress(float percent)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.PROGRESS);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, percent);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void CurrentTemperature(float temperature, bool anim = true)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.CURRENT_TEMPERATURE);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, temperature);
			// anim goes in PARAM_1 and defaults to true.
			intent.PutExtra(INTENT_PARAM_PREFIX + 1, anim);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void StartHeatingAnimation()
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.START_HEATING_ANIM);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void LoadAnimation(string path)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.LOAD_ANIMATION);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, path);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void AnimationVisibility(bool visibility)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.ANIMATION_VISIBILITY);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, visibility);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		// Mimik Bluetooth Receiption, rechts und links
		public void BluetoothRSSI(BLE_RECEPTION reception)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.BLUETOOTH_RSSI);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, (int)reception);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		public void BluetoothCountDownVisibility(bool visibility)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.BLUETOOTH_COUNT_VISIBILITY);
			intent.PutExtra(INTENT_PARAM_PREFIX + 0, visibility);
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		// Mimik Bluetooth Receiption, mittig
		public void BluetoothCountDownTime(int? seconds)
		{
			var intent = new Intent(INTENT);
			intent.PutExtra(INTENT_CMD, (int)CookThermometerIntentCommands.BLUETOOTH_COUNT_SECONDS);
			// A null count sends the command with no PARAM_0 extra, so the receiver must check
			// whether it is present.
			if (seconds != null)
			{
				intent.PutExtra(INTENT_PARAM_PREFIX + 0, (int)seconds);
			}
			LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
		}

		/// <summary>
		/// Created and registered in OnCreate; it holds no service reference and calls only into
		/// Cook.Instance.
		/// </summary>
		internal class Receiver : BroadcastReceiver
		{
			public Receiver()
			{
			}

			public override void OnReceive(Context context, Intent intent)
			{
				var action = intent.Action;
				if (action != null)
				{
					// Any other action is ignored, as is an intent with no action.
					switch (action)
					{
						case INTENT_INSTRUCTION_NOTIFICATION:
							Cook.Instance.NotifyInstructionButtonPressed();
							break;
					}
				}
			}
		}

		/// <summary>
		/// Normal shows phase and time, Instruction shows the big-text instruction, and Error shows
		/// an HTML message.
		/// </summary>
		private enum NotificationType
		{
			Normal = 0,
			Instruction = 1,
			Error = 2,
		}
	}
}
