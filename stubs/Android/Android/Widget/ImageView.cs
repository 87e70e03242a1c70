// Stand-in for android.widget.ImageView and ImageButton: a view showing one drawable.
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class ImageView : View
	{
		ScaleType _scaleType = ScaleType.FitCenter;

		public ImageView(Context context) : base(context)
		{
		}

		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			ApplySource();
		}

		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			ApplySource();
		}

		void ApplySource()
		{
			// Only src is read from the XML here; a scaleType attribute is ignored, unlike
			// Android, which applies it.
			int src = Attributes == null ? 0 : Attributes.Reference("src");
			if (src != 0)
				SetImageDrawable(Resources.GetDrawable(src));
		}

		public Drawable Drawable { get; private set; }

		public virtual void SetImageDrawable(Drawable drawable)
		{
			Drawable = drawable;
		}

		public virtual void SetImageResource(int resId)
		{
			SetImageDrawable(resId == 0 ? null : Resources.GetDrawable(resId));
		}

		public virtual void SetImageBitmap(Bitmap bm)
		{
			SetImageDrawable(new BitmapDrawable(Resources, bm));
		}

		/// <summary>Shows the image the URI names, or nothing if it cannot be read or decoded.</summary>
		public virtual void SetImageURI(Android.Net.Uri uri)
		{
			Bitmap bm = null;
			try
			{
				using (var s = Application.Context.ContentResolver.OpenInputStream(uri))
					bm = BitmapFactory.DecodeStream(s, null, null);
			}
			catch (System.Exception)
			{
			}
			SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
		}

		public ScaleType GetScaleType()
		{
			return _scaleType;
		}

		public void SetScaleType(ScaleType scaleType)
		{
			_scaleType = scaleType;
		}

		/// <summary>How the image is fitted into the view (a Java enum).</summary>
		public sealed class ScaleType : Java.Lang.Object
		{
			/// <summary>
			/// Only these two values exist in this stub; Android's ScaleType also has FIT_XY,
			/// CENTER_CROP and others.
			/// </summary>
			public static readonly ScaleType Center = new ScaleType("CENTER");
			public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");

			readonly string _name;

			ScaleType(string name)
			{
				_name = name;
			}

			public override string ToString()
			{
				return _name;
			}
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context)
		{
		}

		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}
