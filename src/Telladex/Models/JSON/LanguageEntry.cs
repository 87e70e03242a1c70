using System;

namespace Telladex.Models.JSON
{
	public class LanguageEntry : IEquatable<LanguageEntry>
	{
		public LanguageEntry()
		{
		}

		public string Title { get; set; }
		public string Langcode { get; set; }
		public DateTime Timestamp { get; set; }

		/// <summary>
		/// Entries match by Langcode alone, so two titles with the same code count as one language.
		/// </summary>
		public bool Equals(LanguageEntry other)
		{
			return Langcode.Equals ( other.Langcode );
		}
	}
}
