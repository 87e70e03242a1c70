// Stand-in for android.graphics Bitmap, BitmapFactory and BitmapRegionDecoder.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;

namespace Android.Graphics
{
	/// <summary>A bitmap of a size and pixel format. The stand-in keeps no pixels.</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		readonly Config _config;

		Bitmap(int width, int height, Config config, bool mutable)
		{
			Width = width;
			Height = height;
			_config = config;
			IsMutable = mutable;
			AllocationByteCount = ByteCount;
		}

		public int Width { get; }

		public int Height { get; }

		public bool IsMutable { get; }

		public int ByteCount { get { return Width * Height * _config.BytesPerPixel; } }

		/// <summary>The memory held, which can exceed ByteCount when a larger bitmap is reused.</summary>
		public int AllocationByteCount { get; private set; }

		/// <summary>The name of the image file the bitmap was decoded from, if any (shown by the device program).</summary>
		internal string Source { get; set; }

		public Config GetConfig()
		{
			return _config;
		}

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			return new Bitmap(width, height, config, true);
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			return new Bitmap(dstWidth, dstHeight, src._config, src.IsMutable) { Source = src.Source };
		}

		/// <summary>A decoded image of width x height, in the pixels of options.InBitmap if that is given.</summary>
		internal static Bitmap Decoded(int width, int height, BitmapFactory.Options options, string source)
		{
			var reuse = options?.InBitmap;
			var bitmap = new Bitmap(width, height, Config.Argb8888, options != null && options.InMutable);
			if (reuse != null)
				bitmap.AllocationByteCount = Math.Max(reuse.AllocationByteCount, bitmap.ByteCount);
			bitmap.Source = source;
			return bitmap;
		}

		/// <summary>Pixel formats (a Java enum).</summary>
		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Alpha8 = new Config(1);
			public static readonly Config Rgb565 = new Config(2);
			public static readonly Config Argb4444 = new Config(2);
			public static readonly Config Argb8888 = new Config(4);

			Config(int bytesPerPixel)
			{
				BytesPerPixel = bytesPerPixel;
			}

			internal int BytesPerPixel { get; }
		}
	}

	/// <summary>
	/// Decodes images: reads the size and type from the PNG, JPEG or GIF header and makes a
	/// bitmap of that size, shrunk by InSampleSize. An unreadable image gives null, as on Android.
	/// </summary>
	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds;
			/// <summary>Scale a resource to the screen's density (the stand-in's resources are decoded unscaled either way).</summary>
			public bool InScaled = true;
			public int InSampleSize;
			public bool InMutable;
			public Bitmap InBitmap;
			public int OutWidth;
			public int OutHeight;
			public string OutMimeType;
		}

		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			if (!ImageHeader.TryRead(stream, out int width, out int height, out string mime))
			{
				if (opts != null)
				{
					opts.OutWidth = -1;
					opts.OutHeight = -1;
					opts.OutMimeType = null;
				}
				return null;
			}
			if (opts != null)
			{
				opts.OutWidth = width;
				opts.OutHeight = height;
				opts.OutMimeType = mime;
				if (opts.InJustDecodeBounds)
					return null;
			}
			int sample = opts == null || opts.InSampleSize < 1 ? 1 : opts.InSampleSize;
			return Bitmap.Decoded(Math.Max(1, width / sample), Math.Max(1, height / sample), opts, ImageHeader.NameOf(stream));
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			try
			{
				using (var s = File.OpenRead(pathName))
					return DecodeStream(s, null, opts);
			}
			catch (IOException)
			{
				return null;
			}
		}

		public static Bitmap DecodeResource(Resources res, int id, Options opts)
		{
			using (var s = res.OpenRawResource(id))
				return DecodeStream(s, null, opts);
		}

		public static Task<Bitmap> DecodeStreamAsync(Stream stream, Rect outPadding, Options opts)
		{
			return Task.Run(() => DecodeStream(stream, outPadding, opts));
		}

		public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts)
		{
			return Task.Run(() => DecodeFile(pathName, opts));
		}

		public static Task<Bitmap> DecodeResourceAsync(Resources res, int id, Options opts)
		{
			return Task.Run(() => DecodeResource(res, id, opts));
		}
	}

	/// <summary>Decodes parts of an image.</summary>
	public sealed class BitmapRegionDecoder : Java.Lang.Object
	{
		readonly string _source;

		BitmapRegionDecoder(int width, int height, string source)
		{
			_source = source;
			Width = width;
			Height = height;
		}

		public int Width { get; }

		public int Height { get; }

		public static BitmapRegionDecoder NewInstance(Stream stream, bool isShareable)
		{
			if (!ImageHeader.TryRead(stream, out int width, out int height, out string mime))
				throw new IOException("Image format not supported");
			return new BitmapRegionDecoder(width, height, ImageHeader.NameOf(stream));
		}

		public static BitmapRegionDecoder NewInstance(string pathName, bool isShareable)
		{
			using (var s = File.OpenRead(pathName))
				return NewInstance(s, isShareable);
		}

		/// <summary>The part of the image inside rect (clipped to the image), shrunk by InSampleSize.</summary>
		public Bitmap DecodeRegion(Rect rect, BitmapFactory.Options options)
		{
			int w = Math.Min(rect.Right, Width) - Math.Max(rect.Left, 0);
			int h = Math.Min(rect.Bottom, Height) - Math.Max(rect.Top, 0);
			if (w <= 0 || h <= 0)
				throw new ArgumentException("rectangle is outside the image");
			int sample = options == null || options.InSampleSize < 1 ? 1 : options.InSampleSize;
			return Bitmap.Decoded(Math.Max(1, w / sample), Math.Max(1, h / sample), options, _source);
		}
	}

	/// <summary>Reads width, height and type from the header of a PNG, JPEG or GIF image.</summary>
	static class ImageHeader
	{
		/// <summary>The file name (without folder and extension) a stream reads, or null.</summary>
		public static string NameOf(Stream s)
		{
			return s is FileStream f ? Path.GetFileNameWithoutExtension(f.Name) : null;
		}

		public static bool TryRead(Stream s, out int width, out int height, out string mime)
		{
			width = height = 0;
			mime = null;
			var head = new byte[26];
			int n = ReadFully(s, head, 0, head.Length);
			if (n >= 24 && head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
			{
				width = BigEndian(head, 16);
				height = BigEndian(head, 20);
				mime = "image/png";
				return true;
			}
			if (n >= 10 && head[0] == 'G' && head[1] == 'I' && head[2] == 'F')
			{
				width = head[6] | (head[7] << 8);
				height = head[8] | (head[9] << 8);
				mime = "image/gif";
				return true;
			}
			if (n >= 4 && head[0] == 0xFF && head[1] == 0xD8)
			{
				mime = "image/jpeg";
				return ReadJpegSize(s, head, n, out width, out height);
			}
			return false;
		}

		/// <summary>Walks the JPEG segments from offset 2 to the first start-of-frame marker.</summary>
		static bool ReadJpegSize(Stream s, byte[] head, int headLength, out int width, out int height)
		{
			width = height = 0;
			var data = new MemoryStream();
			data.Write(head, 0, headLength);
			var buffer = new byte[4096];
			int pos = 2;
			while (true)
			{
				while (data.Length < pos + 9)
				{
					int r = s.Read(buffer, 0, buffer.Length);
					if (r <= 0)
						return false;
					data.Write(buffer, 0, r);
				}
				var bytes = data.GetBuffer();
				if (bytes[pos] != 0xFF)
					return false;
				int marker = bytes[pos + 1];
				int length = (bytes[pos + 2] << 8) | bytes[pos + 3];
				bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (startOfFrame)
				{
					height = (bytes[pos + 5] << 8) | bytes[pos + 6];
					width = (bytes[pos + 7] << 8) | bytes[pos + 8];
					return true;
				}
				pos += 2 + length;
			}
		}

		static int BigEndian(byte[] b, int i)
		{
			return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
		}

		static int ReadFully(Stream s, byte[] b, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				int r = s.Read(b, offset + total, count - total);
				if (r <= 0)
					break;
				total += r;
			}
			return total;
		}
	}
}
