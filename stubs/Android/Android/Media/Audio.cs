// Stand-in for android.media AudioManager and MediaPlayer: stream volumes and sound playback.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Media
{
	public enum Stream
	{
		Music = 3,
		Notification = 5,
	}

	public enum Adjust
	{
		Lower = -1,
		Raise = 1,
	}

	[Flags]
	public enum VolumeNotificationFlags
	{
		ShowUi = 1,
	}

	/// <summary>Keeps a volume per stream, in steps up to each stream's maximum (Android's defaults).</summary>
	public sealed class AudioManager : Java.Lang.Object
	{
		readonly Dictionary<Stream, int> _max = new Dictionary<Stream, int> { { Stream.Music, 15 }, { Stream.Notification, 7 } };
		readonly Dictionary<Stream, int> _volume = new Dictionary<Stream, int> { { Stream.Music, 11 }, { Stream.Notification, 5 } };

		internal AudioManager()
		{
		}

		public int GetStreamMaxVolume(Stream streamType)
		{
			return _max[streamType];
		}

		public int GetStreamVolume(Stream streamType)
		{
			lock (_volume)
				return _volume[streamType];
		}

		public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags)
		{
			lock (_volume)
				_volume[streamType] = Math.Min(Math.Max(0, index), _max[streamType]);
		}

		public void AdjustStreamVolume(Stream streamType, Adjust direction, VolumeNotificationFlags flags)
		{
			SetStreamVolume(streamType, GetStreamVolume(streamType) + (int)direction, flags);
		}
	}

	/// <summary>Plays a sound resource. This machine has no sound output, so playing only changes state.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		System.IO.Stream _data;
		Android.Net.Uri _source;

		public Stream AudioStreamType { get; private set; } = Stream.Music;

		public bool IsPlaying { get; private set; }

		public event EventHandler Completion;

		public void SetAudioStreamType(Stream streamtype)
		{
			AudioStreamType = streamtype;
		}

		/// <summary>Opens the sound the URI names; fails as on Android if it cannot be read.</summary>
		public void SetDataSource(Context context, Android.Net.Uri uri)
		{
			_data = context.ContentResolver.OpenInputStream(uri);
			_source = uri;
		}

		public void Prepare()
		{
			if (_data == null)
				throw new Java.Lang.IllegalStateException("no data source");
		}

		/// <summary>Plays: the user hears it, so the device lists the sound (a resource by its name) among its events.</summary>
		public void Start()
		{
			IsPlaying = true;
			Android.App.ActivityThread.Record("sound: " + (_source.Scheme == "android.resource" ? Android.Content.Res.ResourceTable.NameOf(int.Parse(_source.Path.TrimStart('/'))) : _source.Path));
		}

		public void Stop()
		{
			IsPlaying = false;
		}

		/// <summary>Frees the player and its sound; it is not used again.</summary>
		public void Release()
		{
			IsPlaying = false;
			_data?.Dispose();
			_data = null;
		}

		protected override void Dispose(bool disposing)
		{
			_data?.Dispose();
			base.Dispose(disposing);
		}
	}
}
