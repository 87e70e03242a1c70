// Stand-in for android.graphics Paint, Typeface and Canvas.
using System;

namespace Android.Graphics
{
	public class Paint : Java.Lang.Object
	{
		/// <summary>Average advance of a glyph, as a share of the text size (typical of sans-serif fonts).</summary>
		const float AverageGlyphWidth = 0.55f;

		public Paint(PaintFlags flags)
		{
			Flags = flags;
		}

		public PaintFlags Flags { get; }

		public Color Color { get; set; }

		public float StrokeWidth { get; set; }

		public float TextSize { get; set; }

		public bool FilterBitmap { get; set; }

		public Style PaintStyle { get; private set; } = Style.Fill;

		public Typeface Typeface { get; private set; }

		public void SetStyle(Style style)
		{
			PaintStyle = style;
		}

		public Typeface SetTypeface(Typeface typeface)
		{
			Typeface = typeface;
			return typeface;
		}

		/// <summary>The width of the text in pixels, estimated from the text size; no font files are read here.</summary>
		public float MeasureText(string text)
		{
			return text.Length * TextSize * AverageGlyphWidth;
		}

		/// <summary>How shapes are painted (a Java enum).</summary>
		public sealed class Style : Java.Lang.Object
		{
			public static readonly Style Fill = new Style();
			public static readonly Style Stroke = new Style();

			Style()
			{
			}
		}
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
	}

	public sealed class Typeface : Java.Lang.Object
	{
		Typeface(string familyName, TypefaceStyle style)
		{
			FamilyName = familyName;
			Style = style;
		}

		public string FamilyName { get; }

		public TypefaceStyle Style { get; }

		public static Typeface Create(string familyName, TypefaceStyle style)
		{
			return new Typeface(familyName, style);
		}
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
	}

	/// <summary>Draws onto a bitmap. The stand-in keeps no pixels; it keeps the texts, dots and pictures drawn, in order.</summary>
	public class Canvas : Java.Lang.Object
	{
		internal readonly System.Collections.Generic.List<string> Texts = new System.Collections.Generic.List<string>();

		public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
		{
		}

		public void DrawText(string text, float x, float y, Paint paint)
		{
			Texts.Add(text);
		}

		/// <summary>A dot drawn, kept with its colour among the texts: "dot #aarrggbb".</summary>
		internal const string Dot = "dot #";

		public void DrawCircle(float cx, float cy, float radius, Paint paint)
		{
			Texts.Add(Dot + paint.Color.ToArgb().ToString("x8"));
		}

		/// <summary>A picture drawn, kept by its file's name among the texts: "image NAME".</summary>
		internal const string Image = "image ";

		public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
		{
			Texts.Add(Image + (bitmap.Source ?? "bitmap"));
		}
	}
}
