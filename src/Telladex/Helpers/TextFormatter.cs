/*
 * Turns second counts and TimeSpans into short display strings for hours, minutes and seconds. The
 * string form of NiceTime joins every nonzero unit, or only the largest in narrow mode. The out
 * form returns only the largest unit as a separate number and unit. ShortTime splits a time into
 * two display parts, rounding seconds up to half minutes below an hour. The remaining helpers
 * change letter case and wrap String.Format so that a malformed format returns the text unchanged.
 * A null seconds value yields zero seconds in both NiceTime forms.
 */
using System;
using Telladex.Core;
using Telladex.Core.I18n;
using System.Text;

namespace Telladex.Helpers
{
	public static class TextFormatter
	{
		public static string NiceTime(int? seconds, bool narrow = false)
		{
			string spacer;
			if (narrow)
			{
				spacer = "";
			}
			else
			{
				spacer = " ";
			}

			if (!seconds.HasValue)
			{
				return "0s";
			}
			int time = seconds.Value;
			TimeSpan span = new TimeSpan(0, 0, time);
			StringBuilder niceTimeString = new StringBuilder();
			// From 24 hours on only whole hours are shown, e.g. 90000 s gives "25 h", because
			// span.Hours would wrap past a day.
			if (span.TotalHours >= 24)
			{
				return ((int)span.TotalHours).ToString() + spacer + "h";
			}
			// Example: 3725 s gives "1 h 2 min 5 s"; narrow mode returns "1h" right after the
			// hours. 3600 s keeps a trailing space ("1 h ") because nothing follows.
			if (span.Hours > 0)
			{
				niceTimeString.Append(span.Hours).Append(spacer + "h" + spacer);
				if (narrow)
				{
					return niceTimeString.ToString();
				}
			}
			if (span.Minutes > 0)
			{
				niceTimeString.Append(span.Minutes).Append(spacer + "min" + spacer);
				if (narrow)
				{
					return niceTimeString.ToString();
				}
			}
			// The TotalSeconds check makes exactly 0 produce "0 s" instead of an empty string.
			if (span.Seconds > 0 || span.TotalSeconds == 0)
			{
				niceTimeString.Append(span.Seconds).Append(spacer + "s");
			}
			return niceTimeString.ToString();
		}

		public static void NiceTime(int? seconds, out string number, out string unit)
		{
			if (!seconds.HasValue)
			{
				number = "0";
				unit = "s";
				return;
			}
			int time = seconds.Value;
			TimeSpan span = new TimeSpan(0, 0, time);

			// Only the largest nonzero unit is reported: 3725 s gives number "1", unit "h".
			if (span.TotalHours >= 24)
			{
				number = ((int)span.TotalHours).ToString();
				unit = "h";
			}
			else if (span.Hours > 0)
			{
				number = span.Hours.ToString();
				unit = "h";
			}
			else if (span.Minutes > 0)
			{
				number = span.Minutes.ToString();
				unit = "min";
			}
			else if (span.Seconds > 0)
			{
				number = span.Seconds.ToString();
				unit = "s";
			}
			else
			{
				number = "0";
				unit = "s";
			}
		}


		public static void ShortTime(TimeSpan t, out string first, out string second)
		{
			// With hours, seconds are dropped and minutes are zero-padded: 1:02:59 gives "1" and
			// "02". Hours excludes whole days.
			if (t.Hours > 0)
			{
				first = t.Hours.ToString();
				second = t.Minutes.ToString("D2");
			}
			else if (t.Minutes > 0)
			{
				// Seconds round up to 0, 30 or 60: 2:10 gives "2" and "30". 2:45 reaches 60 and
				// carries to "3" and "00".
				var v = (int)(Math.Ceiling(t.Seconds / 30.0) * 30);
				if (v == 60)
				{
					first = (t.Minutes + 1).ToString();
					second = "00";
				}
				else
				{
					first = t.Minutes.ToString();
					second = v.ToString("D2");
				}
			}
			else
			{ 
				// Under a minute: 0:00 gives "0" and "00", 0:20 gives "0" and "30", and 0:40
				// carries to "1" and "00".
				var v = (int)(Math.Ceiling(t.Seconds / 30.0) * 30);
				if (v == 60) {
					first = "1";
					second = "00";
				}
				else { 
					first = "0";
					second = v.ToString("D2");
				}
			}
		}

		public static string Upper(this string text)
		{
			if (string.IsNullOrWhiteSpace (text)) {
				return "";
			} else {
				return text.ToUpper ();
			}
		}

		public static string FirstUpper(this string text)
		{
			if (string.IsNullOrWhiteSpace (text)) {
				return "";
			} else {
				// Example: "hello" becomes "Hello"; only the first character changes.
				return text.Substring (0, 1).ToUpper () + text.Substring (1, text.Length - 1);
			}
		}

		public static string Format(string text, params object[] args)
		{
			try
			{
				return String.Format(text, args);
			}
			catch (Exception)
			{
				// A format error, such as "{1}" with a single argument, returns the unformatted
				// text.
				return text;
			}
		}

	}
}
