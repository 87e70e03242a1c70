/*
 * Describes one image by timestamp, handle and filename, and matches images by filename.
 */
using System;

namespace Telladex.Models.JSON
{
	public class ImageObject : IEquatable<ImageObject>
	{
		public ImageObject()
		{
		}

		public DateTime Timestamp { get; set; }
		public string Handle { get; set; }
		public string Filename { get; set; }

		/// <summary>
		/// Compares Filename alone and ignores Timestamp and Handle. A null own Filename or a null
		/// other throws.
		/// </summary>
		public bool Equals(ImageObject other)
		{
			return Filename.Equals(other.Filename);
		}
	} 
}
