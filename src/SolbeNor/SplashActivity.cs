/*
 * Launcher screen that prepares the app once and then hands over to the main or intro screen. A
 * retained StartupRetainedFragment records whether startup has begun, so an activity recreated
 * after a configuration change does not start it again. The background task initializes the
 * repository if needed, sets the altitude and loads the background bitmap for the current
 * orientation into a weak reference held by MainActivity. It then opens MainActivity if the intro
 * was already shown, or IntroActivity otherwise. Zip extraction progress appears as a percentage,
 * and an exception in the task is shown in a dialog whose callback finishes the activity.
 */
#region

using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Graphics;
using Telladex.DataAccess;
using System.Threading.Tasks;
using Telladex.Core;
using Android.Widget;
using Android.Content;

#endregion

namespace SolbeNor
{
   
    /// <summary>
    /// NoHistory keeps the splash screen off the back stack once the next screen opens.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {

        /// <summary>
        /// RetainInstance keeps the same instance, and with it DidStart, when the activity is
        /// recreated.
        /// </summary>
        public class StartupRetainedFragment : Fragment
        {
            public bool DidStart { get; set; }
            
            public override void OnCreate (Bundle savedInstanceState)
            {
                base.OnCreate (savedInstanceState);
                RetainInstance = true;
            }
        }
        
        StartupRetainedFragment _data;
        HandleKeepScreenOnReceiver _keepScreenOnReceiver;
        TextView _tvProgress;

        #region Constructors
        #endregion

        #region Events
        #endregion

        #region Overrides
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Resets the activity stack counter to 0 at launch.
            AndroidConsts.Instance.ActivityStackCount = 0;
            SetContentView(Resource.Layout.SplashScreen);

            // Registered here and unregistered in OnDestroy, so the two calls stay paired.
            _keepScreenOnReceiver = HandleKeepScreenOnReceiver.RegisterReceivers(this);
            _tvProgress = FindViewById<TextView>(Resource.Id.tvProgress);
            // Subscribed before the startup task runs, so extraction progress during
            // initialization is shown.
            Utils.ExtractZipProgress += ExtractZipProgressHandler;
            
            // After recreation, the retained fragment is found under this tag with DidStart
            // already true, and startup is skipped.
            _data = FragmentManager.FindFragmentByTag<StartupRetainedFragment> ("startupdata");
            if (_data == null) 
            {
                _data = new StartupRetainedFragment();
                FragmentManager.BeginTransaction().Add(_data, "startupdata").Commit();
                _data.DidStart = false;
            }
            
            if (!_data.DidStart)
            {
                // Set before the task starts, so a later OnCreate with the same retained fragment
                // does not start a second run.
                _data.DidStart = true;
                // The async lambda passed to StartNew returns a task that nobody awaits, so the
                // try/catch inside handles its errors.
                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        // Initialization runs only if the repository is not already set up in this
                        // process.
                        if (!TelladexRepository.IsInitialized)
                        {
                            TelladexRepository.Instance.FirstInit();
                            TelladexRepository.Instance.SecondInit();
                        }
                        AltitudeSetter.Instance.SetAltitude(this);
                        if (Utils.CurrentOrientation == Android.Content.Res.Orientation.Landscape)
                        {
                            // The bitmap is held only weakly, so it may be collected before
                            // MainActivity reads it.
                            var btm = await Utils.GetDuroLibBmp(Telladex.Core.DuroLib.Instance.BackgroundImage, Utils.VisibleFrame(this), true);
                            MainActivity.WRefLandBg = new WeakReference<Bitmap>(btm);
                        }
                        else
                        {
                            var btm = await Utils.GetDuroLibBmp(Telladex.Core.DuroLib.Instance.BackgroundImage, Utils.VisibleFrame(this), true);
                            MainActivity.WRefPortBg = new WeakReference<Bitmap>(btm);
                        }

                        // The BLE manager gets this activity only when the KitKat check is true.
                        if (Utils.IsKitKat)
                        {
                            AndroidBLEManager.Instance.Activity = this;
                        }

                        // Compares with the string form of true, which is "True", so the stored
                        // value must use that exact text.
                        if (TelladexRepository.Instance.IntroShown.Value == true.ToString())
                        {
                            // Shared by the update check below and the watchdog: true while the
                            // check is still running.
                            bool updateCheckActive = true;

                            void NavigateToMain()
                            {
                                var intent = new Intent(this, typeof(MainActivity));
                                StartActivity(intent);
                                _tvProgress.Text = "";
                            }

                            // Watchdog: if the check has not finished after 5000 ms, the download
                            // is aborted as a lost connection. A check that ends after 3 s has
                            // already cleared the flag, and nothing is aborted.
                            async Task WaitForAbortUpdateDownload()
                            {
                                await Task.Delay(5000);

                                if (updateCheckActive)
                                {
                                    DuroLib.Instance.AbortDownload(connectionLost: true);
                                }
                            }

                            // Navigation runs first, on the UI thread, without waiting for the
                            // update check, which continues in the background.
                            RunOnUiThread(NavigateToMain);

                            Task.Factory.StartNew(WaitForAbortUpdateDownload);
                            await UpdateCheck.IsUpdateAvailable();
                            // Cleared once the check completes, so a watchdog firing later does
                            // nothing.
                            updateCheckActive = false;
                        }
                        else
                        {
                            RunOnUiThread(() =>
                            {
                                StartActivity(typeof(IntroActivity));
                                _tvProgress.Text = "";
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        RunOnUiThread(() =>
                        {
                            // Uses the inner exception's message when there is one, or the
                            // exception's own message otherwise.
                            var message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                            var errorDialog = new TextDialogFragment(AlertKind.ADVICE, AlertButtonKind.OK, message, "OK", null, "Error",
                                () => Finish(), null, null, "");
                            errorDialog.Show(FragmentManager, "TAG");
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Shows the reported value with a percent sign, for example 42 as "42%", updated on the UI
        /// thread.
        /// </summary>
        void ExtractZipProgressHandler(object sender, int e) {
            RunOnUiThread(() => {
                _tvProgress.Text = e.ToString() + "%";
            });
        }

        /// <summary>
        /// Undoes both registrations made in OnCreate.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            UnregisterReceiver(_keepScreenOnReceiver);
            Utils.ExtractZipProgress -= ExtractZipProgressHandler;
        }

        #endregion
    }
}
