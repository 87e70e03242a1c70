/*
 * Chooses a language code from the library's language entries in four steps. It takes an exact
 * case-insensitive match of the current culture name, then the first entry sharing the first two
 * letters, then the configured default if an entry for it exists, and finally the first entry.
 * Example: culture "de-AT" with entries "de-DE" and "en-US" has no exact match, so the prefix "de"
 * gives "de-DE".
 */
using System;
using System.Globalization;
using Telladex.Core;
using System.Linq;
using Telladex.Models.JSON;

namespace Telladex.Helpers
{
	public static class LangChoose
	{
		public static string BestCaseLangCode
		{
			get
			{
				var systemLangcode = CultureInfo.CurrentCulture.Name;
				var result = from x in DuroLib.Instance.Root.Langentries where x.Langcode.Equals(systemLangcode, StringComparison.CurrentCultureIgnoreCase) select x;
				// The prefix step needs every entry code and the culture name to have at least two
				// characters, or Substring throws.
				if (result.Count() == 0)
				{	result = from x in DuroLib.Instance.Root.Langentries where x.Langcode.Substring(0, 2).Equals(systemLangcode.Substring(0, 2), StringComparison.CurrentCultureIgnoreCase) select x;
					if (result.Count() > 0)
					{
						return result.First().Langcode;
					}
					else
					{
						result = DuroLib.Instance.Root.Langentries.Where(x => x.Langcode.Equals(CommonConsts.DefaultSettings.LANGUAGE, StringComparison.CurrentCultureIgnoreCase));
						if (result.Count() == 0)
						{
							// First() throws when the entry list is empty.
							return DuroLib.Instance.Root.Langentries.First().Langcode;
						}
						else
						{
							// Returns the constant's own spelling, which may differ in case from
							// the matching entry.
							return CommonConsts.DefaultSettings.LANGUAGE;
						}
					}
				}
				else
				{
					return result.First().Langcode;
				}
			}
		}
	}
}
