// Stand-in for android.graphics.drawable: Drawable, ColorDrawable, BitmapDrawable, AnimationDrawable, LayerDrawable.
using System.Collections.Generic;
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		/// <summary>Where the drawable is drawn, in its host's coordinates.</summary>
		public Rect Bounds { get; set; } = new Rect(0, 0, 0, 0);
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
			Color = color;
		}

		public Color Color { get; }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
	}

	/// <summary>A frame animation; it only records whether it runs.</summary>
	public class AnimationDrawable : Drawable
	{
		/// <summary>The drawable resource it was made from.</summary>
		internal string Name { get; set; }

		public bool IsRunning { get; private set; }

		public void Start()
		{
			IsRunning = true;
		}

		public void Stop()
		{
			IsRunning = false;
		}
	}

	public class LayerDrawable : Drawable
	{
		readonly List<Drawable> _layers;

		public LayerDrawable(Drawable[] layers)
		{
			_layers = new List<Drawable>(layers);
		}

		public int NumberOfLayers { get { return _layers.Count; } }

		public Drawable GetDrawable(int index)
		{
			return _layers[index];
		}
	}
}
