// Stand-in for android.app.Dialog, AlertDialog (with its Builder), TimePickerDialog and DialogFragment.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		public Dialog(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		public bool IsShowing { get; private set; }

		public bool CanceledOnTouchOutside { get; private set; } = true;

		/// <summary>The dialog's content.</summary>
		public View ContentView { get; internal set; }

		public void SetCanceledOnTouchOutside(bool cancel)
		{
			CanceledOnTouchOutside = cancel;
		}

		/// <summary>The dialogs on the screen, the newest last (on top).</summary>
		internal static readonly List<Dialog> Shown = new List<Dialog>();

		/// <summary>Told when the dialog is cancelled (Back, a tap outside) and when it is dismissed.</summary>
		internal Action Canceled;
		internal Action Dismissed;

		bool _dismissed;

		public void Show()
		{
			_dismissed = false;
			IsShowing = true;
			lock (Shown)
			{
				Shown.Remove(this);
				Shown.Add(this);
			}
		}

		/// <summary>Takes the dialog off the screen without dismissing it (its fragment stopped).</summary>
		internal void Hide()
		{
			IsShowing = false;
			lock (Shown)
				Shown.Remove(this);
		}

		public void Dismiss()
		{
			Hide();
			if (_dismissed)
				return;
			_dismissed = true;
			Dismissed?.Invoke();
		}

		/// <summary>The user backs out of the dialog: it is cancelled, then dismissed.</summary>
		internal void Cancel()
		{
			Canceled?.Invoke();
			Dismiss();
		}

		public virtual View FindViewById(int id)
		{
			return ContentView?.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return FindViewById(id) as T;
		}
	}

	public class AlertDialog : Dialog
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;

		public AlertDialog(Context context) : base(context)
		{
		}

		/// <summary>The single-choice list as a list view, made when first asked for.</summary>
		internal ListView List
		{
			get
			{
				if (_list == null && ListAdapter != null)
					_list = new ListView(Context) { Adapter = ListAdapter };
				return _list;
			}
		}

		ListView _list;

		/// <summary>A tap on a button: its handler hears of it, then the dialog closes.</summary>
		internal void ClickButton(int which)
		{
			var handler = which == ButtonPositive ? PositiveButtonHandler : which == ButtonNegative ? NegativeButtonHandler : null;
			handler?.Invoke(this, new DialogClickEventArgs(which));
			Dismiss();
		}

		/// <summary>A tap on a row of the single-choice list: it is checked and the handler hears of it; the dialog stays.</summary>
		internal void ClickItem(int position)
		{
			CheckedItem = position;
			ListHandler?.Invoke(this, new DialogClickEventArgs(position));
		}

		public View CustomTitle { get; private set; }

		public string PositiveButtonText { get; private set; }
		public EventHandler<DialogClickEventArgs> PositiveButtonHandler { get; private set; }
		public string NegativeButtonText { get; private set; }
		public EventHandler<DialogClickEventArgs> NegativeButtonHandler { get; private set; }

		/// <summary>The single-choice list, its checked position and its click handler.</summary>
		public IListAdapter ListAdapter { get; private set; }
		public int CheckedItem { get; internal set; }
		public EventHandler<DialogClickEventArgs> ListHandler { get; private set; }

		public void SetCustomTitle(View customTitleView)
		{
			CustomTitle = customTitleView;
		}

		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
		{
			PositiveButtonText = text;
			PositiveButtonHandler = handler;
		}

		public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler)
		{
			NegativeButtonText = text;
			NegativeButtonHandler = handler;
		}

		public override View FindViewById(int id)
		{
			return base.FindViewById(id) ?? CustomTitle?.FindViewById(id);
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _dialog;

			public Builder(Context context)
			{
				_dialog = new AlertDialog(context);
			}

			public Builder SetCustomTitle(View customTitleView)
			{
				_dialog.SetCustomTitle(customTitleView);
				return this;
			}

			public Builder SetView(View view)
			{
				_dialog.ContentView = view;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.SetButton(text, handler);
				return this;
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.SetButton2(text, handler);
				return this;
			}

			public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.ListAdapter = adapter;
				_dialog.CheckedItem = checkedItem;
				_dialog.ListHandler = handler;
				return this;
			}

			public AlertDialog Create()
			{
				return _dialog;
			}
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			TimeSet = callBack;
			HourOfDay = hourOfDay;
			Minute = minute;
			Is24HourView = is24HourView;
			Picker = new TimePicker(context) { Id = Android.Content.Res.ResourceTable.TimePickerId };
			Picker.SetTimeByUser(hourOfDay, minute);
			ContentView = Picker;
			// The dialog's own positive button reports the picked time; SetButton replaces it.
			SetButton(null, (s, e) => TimeSet?.Invoke(this, new TimeSetEventArgs(Picker.CurrentHour.IntValue(), Picker.CurrentMinute.IntValue())));
		}

		/// <summary>The wheels of the dialog (id android:id/timePicker).</summary>
		internal TimePicker Picker { get; }

		public EventHandler<TimeSetEventArgs> TimeSet { get; }
		public int HourOfDay { get; }
		public int Minute { get; }
		public bool Is24HourView { get; }

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute)
			{
				HourOfDay = hourOfDay;
				Minute = minute;
			}

			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}

	/// <summary>
	/// A fragment shown as a dialog: OnCreateDialog makes it when the fragment makes its view,
	/// it is shown on OnStart, hidden on OnStop and dismissed with the fragment's view; dismissed
	/// by the user (or Dismiss), the fragment is removed.
	/// </summary>
	public class DialogFragment : Fragment
	{
		bool _viewDestroying;

		/// <summary>The dialog OnCreateDialog made when the fragment was shown.</summary>
		public Dialog Dialog { get; internal set; }

		public virtual void Show(FragmentManager manager, string tag)
		{
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public void Dismiss()
		{
			Dialog?.Dismiss();
		}

		public override void OnStart()
		{
			base.OnStart();
			Dialog?.Show();
		}

		internal override View PerformCreateView(LayoutInflater inflater, ViewGroup container)
		{
			var dialog = Dialog = OnCreateDialog(null);
			dialog.Canceled = () => OnCancel(dialog);
			dialog.Dismissed = () =>
			{
				if (_viewDestroying)
					return;
				var store = FragmentManager?.Store;
				if (store != null)
					MainThread.Post(() => store.Remove(this));
			};
			return base.PerformCreateView(inflater, container);
		}

		internal override void PerformActivityCreated()
		{
			base.PerformActivityCreated();
			if (View != null)
				Dialog.ContentView = View;
		}

		internal override void PerformStop()
		{
			base.PerformStop();
			Dialog?.Hide();
		}

		internal override void PerformDestroyView()
		{
			base.PerformDestroyView();
			_viewDestroying = true;
			Dialog?.Dismiss();
			_viewDestroying = false;
			Dialog = null;
		}

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Dialog(Activity);
		}

		public virtual void OnCancel(IDialogInterface dialog)
		{
		}
	}
}
