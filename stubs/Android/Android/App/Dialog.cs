// Stand-in for android.app.Dialog, AlertDialog (with its Builder), TimePickerDialog and DialogFragment.
using System;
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

		public void Show()
		{
			IsShowing = true;
		}

		public void Dismiss()
		{
			IsShowing = false;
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
		public AlertDialog(Context context) : base(context)
		{
		}

		public View CustomTitle { get; private set; }

		public string PositiveButtonText { get; private set; }
		public EventHandler<DialogClickEventArgs> PositiveButtonHandler { get; private set; }
		public string NegativeButtonText { get; private set; }
		public EventHandler<DialogClickEventArgs> NegativeButtonHandler { get; private set; }

		/// <summary>The single-choice list, its checked position and its click handler.</summary>
		public IListAdapter ListAdapter { get; private set; }
		public int CheckedItem { get; private set; }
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
		}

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

	public class DialogFragment : Fragment
	{
		/// <summary>The dialog OnCreateDialog made when the fragment was shown.</summary>
		public Dialog Dialog { get; internal set; }

		public virtual void Show(FragmentManager manager, string tag)
		{
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public void Dismiss()
		{
			Dialog?.Dismiss();
			FragmentManager?.Remove(this);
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
