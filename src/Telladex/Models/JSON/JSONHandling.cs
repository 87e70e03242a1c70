/*
 * Container shapes for the JSON tree: JSONRoot lists LanguageEntry items, JSONLanguage groups
 * lists of messages, categories and settings, and JSONImage wraps an ImageObject list.
 */
using System;
using System.Collections.Generic;

namespace Telladex.Models.JSON
{
	public class JSONImage
	{
		public JSONImage()
		{
		}

		public List<ImageObject> Image_Object { get; set; }
	}

	public class JSONLanguage
	{
		public JSONLanguage()
		{
		}

		public List<ErrorMessage> ErrorMessage { get; set; }

		public Global Globals { get; set; }

		public List<Category> CategoryEntries { get; set; }

		public List<Setting> Settings { get; set; }

		public string InfoScreen { get; set; }

		public List<Message> Messages { get; set; }
	}

	public class JSONRoot
	{
		public JSONRoot()
		{
		}

		public List<LanguageEntry> Langentries { get; set; }

		/// <summary>
		/// Holds a single DateTime, not a collection.
		/// </summary>
		public DateTime Image_Objects { get; set; } 
	}
}
