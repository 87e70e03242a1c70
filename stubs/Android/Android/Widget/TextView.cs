// Stand-in for android.widget.TextView, Button and EditText: text with size, colour and appearance.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
	public class TextView : View
	{
		const float DefaultTextSizeSp = 14f;

		ICharSequence _text;
		Paint _paint;

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			ApplyTextAttributes();
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			ApplyTextAttributes();
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr)
		{
			ApplyTextAttributes();
		}

		/// <summary>
		/// Only text and hint are read from the XML; textSize, textColor and textAppearance
		/// attributes are ignored, unlike Android.
		/// </summary>
		void ApplyTextAttributes()
		{
			if (Attributes == null)
				return;
			if (Attributes["text"] != null)
				Text = Attributes.Text("text");
			Hint = Attributes.Text("hint");
		}

		public TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>The paint the text is measured with; its size is the view's text size in pixels.</summary>
		public Paint Paint
		{
			get
			{
				if (_paint == null)
				{
					_paint = new Paint(PaintFlags.AntiAlias);
					_paint.TextSize = DefaultTextSizeSp * Resources.DisplayMetrics.ScaledDensity;
				}
				return _paint;
			}
		}

		/// <summary>Reads in pixels; is set in scaled points (sp), as on Android.</summary>
		public float TextSize
		{
			get { return Paint.TextSize; }
			set { Paint.TextSize = value * Resources.DisplayMetrics.ScaledDensity; }
		}

		public ICharSequence TextFormatted
		{
			get { return _text; }
			set
			{
				int before = _text == null ? 0 : _text.Length();
				_text = value;
				int after = value == null ? 0 : value.Length();
				OnTextChanged(value, 0, before, after);
				TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(Text, 0, before, after));
			}
		}

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

		/// <summary>Shown while the text is empty.</summary>
		public string Hint { get; set; }

		public string Text
		{
			get { return _text == null ? "" : _text.ToString(); }
			set { TextFormatted = value == null ? null : new Java.Lang.String(value); }
		}

		public int CurrentTextColor { get; private set; }

		/// <summary>The text appearance style set last.</summary>
		public int TextAppearance { get; private set; }

		public void SetTextColor(Color color)
		{
			CurrentTextColor = color.ToArgb();
		}

		/// <summary>
		/// Only the id is kept; the style's size and colour are not applied to the text, unlike
		/// Android.
		/// </summary>
		public void SetTextAppearance(Context context, int resId)
		{
			TextAppearance = resId;
		}

		protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
		}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		internal override object SaveState()
		{
			return Text;
		}

		internal override void RestoreState(object state)
		{
			Text = (string)state;
		}

		public int SelectionStart { get; private set; }

		public int SelectionEnd { get; private set; }

		/// <summary>Puts the cursor at index.</summary>
		public void SetSelection(int index)
		{
			// Throws a .NET IndexOutOfRangeException, where Android throws
			// java.lang.IndexOutOfBoundsException.
			if (index < 0 || index > Text.Length)
				throw new IndexOutOfRangeException("setSelection(" + index + ") out of bounds");
			SelectionStart = index;
			SelectionEnd = index;
		}
	}
}
