// Stand-in for android.text: spanned text (SpannableString, SpannableStringBuilder), Html and TextUtils.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
	public interface ISpanned : ICharSequence
	{
	}

	/// <summary>Text with markup objects (spans) attached to ranges of it.</summary>
	public abstract class SpannableBase : Java.Lang.Object, ISpanned
	{
		internal readonly StringBuilder Chars = new StringBuilder();
		internal readonly List<Span> Spans = new List<Span>();

		internal sealed class Span
		{
			public Span(Java.Lang.Object what, int start, int end, SpanTypes flags)
			{
				What = what;
				Start = start;
				End = end;
				Flags = flags;
			}

			public readonly Java.Lang.Object What;
			public readonly int Start;
			public readonly int End;
			public readonly SpanTypes Flags;
		}

		public int Length()
		{
			return Chars.Length;
		}

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end > Chars.Length || start > end)
				throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") has length " + Chars.Length);
			Spans.Add(new Span(what, start, end, flags));
		}

		/// <summary>Adds the part start..end of text at the end, with the spans that lie in it.</summary>
		internal void AppendPart(ICharSequence text, int start, int end)
		{
			int offset = Chars.Length - start;
			Chars.Append(text.ToString(), start, end - start);
			if (text is SpannableBase spanned)
			{
				foreach (var s in spanned.Spans)
				{
					if (s.Start >= start && s.End <= end)
						Spans.Add(new Span(s.What, s.Start + offset, s.End + offset, s.Flags));
				}
			}
		}

		public override string ToString()
		{
			return Chars.ToString();
		}
	}

	public class SpannableString : SpannableBase
	{
		public SpannableString(string source)
		{
			Chars.Append(source);
		}

		internal SpannableString(ICharSequence source)
		{
			AppendPart(source, 0, source.Length());
		}
	}

	public class SpannableStringBuilder : SpannableBase
	{
		public SpannableStringBuilder Append(string text)
		{
			Chars.Append(text);
			return this;
		}

		public SpannableStringBuilder Append(ICharSequence text, int start, int end)
		{
			AppendPart(text, start, end);
			return this;
		}
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	[Flags]
	public enum SpanTypes
	{
		InclusiveInclusive = 18,
		ExclusiveExclusive = 33,
	}

	public static class Html
	{
		/// <summary>The text of the HTML, with line breaks for br and paragraph ends, tags dropped and entities decoded.</summary>
		public static ISpanned FromHtml(string source)
		{
			string text = Regex.Replace(source, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"</p\s*>", "\n\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"<[^>]*>", "");
			return new SpannableString(System.Net.WebUtility.HtmlDecode(text));
		}
	}

	public static class TextUtils
	{
		/// <summary>A copy of the text keeping its spans.</summary>
		public static ICharSequence StringOrSpannedStringFormatted(ICharSequence source)
		{
			return source == null ? null : new SpannableString(source);
		}

		/// <summary>The texts one after another, keeping their spans.</summary>
		public static ICharSequence ConcatFormatted(params ICharSequence[] text)
		{
			var result = new SpannableStringBuilder();
			foreach (var t in text)
				result.Append(t, 0, t.Length());
			return result;
		}
	}
}
