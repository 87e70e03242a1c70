// Stand-in for android.widget.ProgressBar, SeekBar, RadioGroup, RadioButton and TimePicker.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class ProgressBar : View
	{
		int _max = 100;
		int _progress;

		public ProgressBar(Context context) : base(context)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is XmlAttributes a)
			{
				Max = a.Int("max", _max);
				Progress = a.Int("progress", 0);
			}
		}

		public int Max
		{
			get { return _max; }
			set
			{
				_max = Math.Max(0, value);
				if (_progress > _max)
					Progress = _max;
			}
		}

		/// <summary>Kept within 0..Max.</summary>
		public int Progress
		{
			get { return _progress; }
			set
			{
				int p = Math.Min(Math.Max(0, value), _max);
				if (p == _progress)
					return;
				_progress = p;
				OnProgressRefresh(p);
			}
		}

		internal virtual void OnProgressRefresh(int progress)
		{
		}
	}

	public class SeekBar : ProgressBar
	{
		bool _fromUser;

		public SeekBar(Context context) : base(context)
		{
		}

		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		internal override void OnProgressRefresh(int progress)
		{
			ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, _fromUser));
		}

		/// <summary>The user drags the thumb to the progress.</summary>
		internal void SeekByUser(int progress)
		{
			_fromUser = true;
			try
			{
				Progress = progress;
			}
			finally
			{
				_fromUser = false;
			}
		}

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
			{
				SeekBar = seekBar;
				Progress = progress;
				FromUser = fromUser;
			}

			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}
	}

	public class RadioButton : Button
	{
		public RadioButton(Context context) : base(context)
		{
			Clickable = true;
		}

		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Checked = attrs is XmlAttributes a && a.Bool("checked", false);
			Clickable = true;
		}

		/// <summary>
		/// Setting Checked changes only this button: unlike Android, its RadioGroup neither
		/// unchecks the others nor raises CheckedChange.
		/// </summary>
		public bool Checked { get; set; }

		/// <summary>A tap checks the button; its group then unchecks the others and reports the change.</summary>
		internal override void OnPerformClick()
		{
			if (Checked)
				return;
			if (Parent is RadioGroup group)
				group.Check(Id);
			else
				Checked = true;
		}
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context)
		{
		}

		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// A button checked in the XML does not set this here, unlike Android, where the group
		/// takes it up as the button is added.
		/// </summary>
		public int CheckedRadioButtonId { get; private set; } = -1;

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		/// <summary>Checks the button with the id, unchecks the one checked before and reports the change.</summary>
		public void Check(int id)
		{
			if (id == CheckedRadioButtonId)
				return;
			if (FindViewById(CheckedRadioButtonId) is RadioButton old)
				old.Checked = false;
			if (FindViewById(id) is RadioButton now)
				now.Checked = true;
			CheckedRadioButtonId = id;
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId)
			{
				CheckedId = checkedId;
			}

			public int CheckedId { get; }
		}
	}

	public class TimePicker : View
	{
		public TimePicker(Context context) : base(context)
		{
		}

		/// <summary>The user turns the wheels to the time.</summary>
		internal void SetTimeByUser(int hour, int minute)
		{
			CurrentHour = new Java.Lang.Integer(hour);
			CurrentMinute = new Java.Lang.Integer(minute);
		}

		/// <summary>
		/// Both start at 0 here, where Android's TimePicker starts at the current time; setting
		/// them raises no time-changed event.
		/// </summary>
		public Java.Lang.Integer CurrentHour { get; set; } = new Java.Lang.Integer(0);

		public Java.Lang.Integer CurrentMinute { get; set; } = new Java.Lang.Integer(0);
	}
}
