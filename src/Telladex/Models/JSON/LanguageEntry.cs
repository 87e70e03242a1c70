using System;
using Newtonsoft.Json;
using Telladex.Core;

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
		/// The language file's name, as JSONLoader builds it from the code.
		/// </summary>
		[JsonIgnore]
		public string LangFile { get { return Langcode + CommonConsts.JSON.FILE_EXTENSION; } }

		/// <summary>
		/// Entries match by Langcode alone, so two titles with the same code count as one language.
		/// </summary>
		public bool Equals(LanguageEntry other)
		{
			return Langcode.Equals ( other.Langcode );
		}
	}
}
