// Stand-in for android.graphics Color, Point, PointF, Rect and RectF.
namespace Android.Graphics
{
	public struct Color
	{
		public static readonly Color White = new Color(255, 255, 255, 255);
		public static readonly Color Transparent = new Color(0, 0, 0, 0);

		public Color(byte r, byte g, byte b, byte a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public byte R { get; }
		public byte G { get; }
		public byte B { get; }
		public byte A { get; }

		public int ToArgb()
		{
			return (A << 24) | (R << 16) | (G << 8) | B;
		}
	}

	public class Point : Java.Lang.Object
	{
		public int X;
		public int Y;

		public Point()
		{
		}

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public class PointF : Java.Lang.Object
	{
		public float X;
		public float Y;

		public PointF(float x, float y)
		{
			X = x;
			Y = y;
		}
	}

	public sealed class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public Rect(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Width()
		{
			return Right - Left;
		}

		public int Height()
		{
			return Bottom - Top;
		}
	}

	public sealed class RectF : Java.Lang.Object
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public RectF(float left, float top, float right, float bottom)
		{
			Set(left, top, right, bottom);
		}

		public void Set(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public float Width()
		{
			return Right - Left;
		}

		public float Height()
		{
			return Bottom - Top;
		}
	}
}
