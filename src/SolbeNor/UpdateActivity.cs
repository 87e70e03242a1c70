/*
 * Runs the data update on its own screen, showing an animation, a progress bar and a status line,
 * and lets the user abort, or leave once the update is finished. Update state lives in a retained
 * fragment found by tag. After a rotation, the recreated activity reads the same flags and status
 * text instead of starting a second download. Progress and completion arrive as events from the
 * shared DuroLib instance. They are subscribed in OnCreate, removed in OnDestroy, and posted to
 * the UI thread before touching views.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static Telladex.Core.I18n.Texts;
using Telladex.Core.I18n;
using Telladex.Core;
using static Telladex.Communication.JSONDownload;
using Android.Graphics.Drawables;
using Android.Views.Animations;

namespace SolbeNor
{
	[Activity (Theme = "@style/ThemeDetail", ParentActivity=typeof(MainActivity))]			
	public class UpdateActivity : BaseDetailActivity
	{
		/// <summary>
		/// Shared with each recreated instance of this screen; holds whether the download was
		/// started, whether it is finished, and the current status text.
		/// </summary>
		private UpdateRetainedFragment _data;

		private ImageView _animImgView;
		private ProgressBar _progress;
		private Button _abort;
		private Button _done;
		private TextView _statusText;
		private AnimationDrawable _animDrawable;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.update);
			this.Init ();

			this.SetTitleText (new I18nString (General.Update, "Update"));

			_data = this.FragmentManager.FindFragmentByTag<UpdateRetainedFragment> ("updatedata");
			if (_data == null) {
				// create retained fragment member
				_data = new UpdateRetainedFragment ();
				this.FragmentManager.BeginTransaction ().Add (_data, "updatedata").Commit ();
				_data.DidStartUpdate = false;
			}

			_animImgView = FindViewById<ImageView>(Resource.Id.animImgView);
			_animDrawable = (AnimationDrawable)_animImgView.Drawable;

			_animDrawable.Start();

			_progress = FindViewById<ProgressBar> (Resource.Id.progressBar);

			_abort = FindViewById<Button> (Resource.Id.abortButton);
			_abort.Text = new I18nString (General.Cancel, "ABBRECHEN");
			_abort.Click += HandleAbortClick;

			_done = FindViewById<Button> (Resource.Id.doneButton);
			_done.Text = new I18nString (General.OK, "OK");
			_done.Click += HandleDoneClick;

			_statusText = FindViewById<TextView> (Resource.Id.statusText);
			_statusText.Text = _data.StatusText;

			DuroLib.Instance.DownloadProgress += HandleDownloadProgress;
			DuroLib.Instance.DownloadedNewDuroLib += HandleDownloadedNewDuroLib;

			// RunDownload sets this flag, so a recreated activity skips the call and only
			// reattaches to the download already running.
			if (!_data.DidStartUpdate) {
				this.RunDownload ();
			}

			// Restores the button state after recreation: OK once finished, otherwise the cancel
			// button with a running animation.
			if (_data.UpdateDone) {
				_done.Visibility = ViewStates.Visible;
				_abort.Visibility = ViewStates.Invisible;
				_animDrawable.Stop();
			} else {
				_done.Visibility = ViewStates.Invisible;
				_abort.Visibility = ViewStates.Visible;
				_animDrawable.Start();
			}
		}

		private void HandleDownloadedNewDuroLib (object sender)
		{
			// The completion event may be raised off the UI thread, so view changes are posted to
			// it. The message is also stored in the retained fragment, so a later recreation still
			// shows it.
			this.RunOnUiThread (() => {
				_data.StatusText = new I18nString(General.Messages.UpdateDone, "Update erfolgreich abgeschlossen!");
				_statusText.Text = _data.StatusText;
				DebugPrinter.WriteLine ("Done with download");
				_animDrawable.Stop();
				_done.Visibility = ViewStates.Visible;
				_abort.Visibility = ViewStates.Invisible; 
			});
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			int id = item.ItemId;
			switch (id) {
			case Android.Resource.Id.Home:
				{
					// While the update is unfinished, Up asks for confirmation instead of leaving
					// the screen.
					if (_data.UpdateDone) {
						this.Finish();
						return false;
					} else {
						HandleAbortClick(null, null);
						return true;
					}
				}
			}
			return base.OnOptionsItemSelected (item);
		}

		public override void OnBackPressed ()
		{
			if (_data.UpdateDone) {
				base.OnBackPressed ();
			} else {
				HandleAbortClick (null, null);
			}
		}

		void HandleDoneClick (object sender, EventArgs e)
		{
			this.OnBackPressed ();
		}

		void HandleAbortClick (object sender, EventArgs e)
		{
			var d = new TextDialogFragment (AlertKind.ADVICE, AlertButtonKind.NO_YES, 
				htmlMsg: new I18nString(General.Messages.UpdateAbort, "Wollen Sie den Update-Vorgang wirklich abbrechen?"), 
				posButton: Abort);
			d.Show (FragmentManager, "TAG");
		}

		private void Abort() {
			// Set before OnBackPressed so that call takes the normal back path; otherwise it would
			// open the abort prompt again.
			_data.UpdateDone = true;
			DuroLib.Instance.AbortDownload(false);
			OnBackPressed ();
		}

		void HandleDownloadProgress (object sender, int percentage)
		{
			DebugPrinter.WriteLine ("Progress: " + percentage);
			// Progress events arrive off the UI thread, so the received percentage is applied to
			// the bar from the UI thread.
			this.RunOnUiThread (() => { 
				if(_progress != null) {    // activity has died meanwhile
					_progress.Progress = percentage; 
				}
			});
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			// DuroLib.Instance outlives this activity, so its handlers must be removed here.
			// Otherwise the destroyed screen would keep receiving events and stay referenced.
			DuroLib.Instance.DownloadProgress -= HandleDownloadProgress;
			DuroLib.Instance.DownloadedNewDuroLib -= HandleDownloadedNewDuroLib;
			_abort.Click -= HandleAbortClick;
			_done.Click -= HandleDoneClick;
		}

		private void RunDownload() {
			// Flags are set before the task starts, so a rotation in the meantime does not launch
			// another download. Resetting UpdateDone also makes back and Up prompt again after a
			// retry from ShowError.
			_data.DidStartUpdate = true;
			_data.UpdateDone = false;
			_data.StatusText = new I18nString(General.Messages.UpdateRunning, "Update läuft...");
			_statusText.Text = _data.StatusText;
			Task.Factory.StartNew<Task>(async () => {	
				try {
					await DuroLib.Instance.DoUpdate(DownloadMethod.DIFF_TIMESTAMP);
				} 
				catch(JSONDownloadException ex) {
					RunOnUiThread(() => {
						DebugPrinter.WriteLine (ex.ExType.ToString());
						switch(ex.ExType) {
						// An abort is not reported as an error.
						case JSONDownloadExceptionType.ABORT_REQUESTED:
							break;
						default:
							// A dialog is shown only while visible; otherwise the error is just
							// written to the status text. Both go to the screen the retained
							// fragment is attached to now, which after a rotation is no longer this
							// one.
							var live = (UpdateActivity)_data.Activity ?? this;
							if(live.IsVisible) {
								live.ShowError();
							} else {
								_data.StatusText = "Update error";
								live._statusText.Text = _data.StatusText;
							}
							break;
						}
					});
				}
				catch(Exception) {
					DebugPrinter.WriteLine ("should never happen to get here other exceptions than JSONDownloadException.");
					// Visibility is checked here on the worker thread; only the resulting view
					// update is posted to the UI thread.
					var live = (UpdateActivity)_data.Activity ?? this;
					if(live.IsVisible) {
						RunOnUiThread(live.ShowError);
					} else {
						RunOnUiThread(() => {
							_data.StatusText = "Update error";
							live._statusText.Text = _data.StatusText;
						});
					}

				}
				// Reached after a successful update and after any caught failure, so back and Up
				// stop prompting in either case.
				_data.UpdateDone = true;
			});
		}

		private void ShowError() {
			// Answering yes on the retry dialog restarts the whole download through RunDownload.
			var l = new Action (() => {
				RunDownload ();
			});
			var d = new TextDialogFragment (AlertKind.ADVICE, AlertButtonKind.NO_YES, 
				htmlMsg: new I18nString(General.Messages.UpdateErrorRetry, "Während dem Update-Vorgang ist ein Fehler aufgetreten. Wollen Sie es erneut versuchen?"), 
				posButton: l);
			d.Show (FragmentManager, "tag");
			_data.DidPromptError = true;
		}
			
	}
}
