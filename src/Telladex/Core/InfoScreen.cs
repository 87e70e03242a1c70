/*
 * Turns the current language's info-screen HTML into a list of entries and renders a single
 * entry's content. Entries parses the HTML into a keyed dictionary, adds two fixed entries, and
 * caches the result until the library or the language setting changes. GetEntryContent walks the
 * same HtmlDocument's top-level nodes. It copies the nodes between the anchor named by the key and
 * the next anchor, and adds version and timestamp details when the copied node is the document's
 * last node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using Telladex.Core.I18n;
using Telladex.Models;
using Telladex.Models.JSON;
using Telladex.DataAccess;
using Telladex.Helpers;

namespace Telladex.Core
{
    public sealed class InfoScreen
    {
        HtmlDocument document = new HtmlDocument();
		private Dictionary<String,String> _dict = null;

		public static InfoScreen Instance
		{
			get { return _instance; }
		}

        /// <summary>
        /// The handlers only drop the cached dictionary, which is rebuilt on the next read of
        /// Entries.
        /// </summary>
        private InfoScreen() 
		{
			DuroLib.Instance.DuroLibChanged += (s1, s2) 
				=>  
				{ _dict = null; };

			TelladexRepository.Instance.Language.SettingChanged += (sender, e) => 
			{ _dict = null; };
		}

        public Dictionary<String,String> Entries 
		{
            get 
			{
				if (_dict == null)
				{
					_dict = new Dictionary<String,String>();
					document.LoadHtml(DuroLib.Instance.CurrentLanguage.InfoScreen);

					foreach (HtmlNode node in document.DocumentNode.FirstChild.ChildNodes)
					{
						// The key is the node's first attribute without its first character, and
						// the value is its text; a repeated key makes Dictionary.Add throw.
						_dict.Add(node.Attributes[0].Value.Substring(1), node.InnerText);
					}

					_dict.Add("durolibupdate",(String)new I18nString(Texts.General.Messages.UpdateStartListEntry, "Sortiment aktualisieren"));
					_dict.Add("intro",(String)new I18nString(Texts.Intro.StartWizard, "Einrichtungsassistent erneut starten"));
				}

                return _dict;
            }
        }

        /// <summary>
        /// True when the key sits third from the end in enumeration order, which is the last parsed
        /// HTML entry before the two fixed ones. Example: 5 HTML entries give 7 items, and index 4
        /// equals 7 - 3. This depends on the dictionary enumerating in insertion order.
        /// </summary>
        public static bool IsVersionEntry(String entryUUID)
        {
	        var items = Instance.Entries.ToList();

			if (items.FindIndex(kvp => kvp.Key == entryUUID) == items.Count - 3)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public String GetEntryContent(String entryUUID)
        {
			if (document.DocumentNode.ChildNodes.Count == 0)
				document.LoadHtml(DuroLib.Instance.CurrentLanguage.InfoScreen);

            String toReturn = "<html>";
            Boolean found = false;
			int curPosition = 0;

            foreach (var item in document.DocumentNode.ChildNodes)
            {
				++curPosition;
                // A matching anchor starts copying and is left out itself; the next anchor with a
                // different value ends the loop.
                if (item.Name.Equals("a"))
                {
                    if (item.Attributes[0].Value.Equals(entryUUID))
                    {
                        found = true;
                        continue;
                    }
                    else
                    {
						if (!item.Attributes[0].Value.Equals(entryUUID))
						{
							if (found) {
								break;
							}
						}
                    }
                }

                if (found)
                {
					// Only the document's last node gets the version and build text formatted into
					// it, followed by the JSON timestamp of the current language; First throws if
					// no language entry has that code.
					if (curPosition == document.DocumentNode.ChildNodes.Count)
					{
						toReturn += TextFormatter.Format (item.OuterHtml,
							TelladexRepository.Instance.CurrentVersionBundle + ", " + TelladexRepository.Instance.CurrentVersion +
							" (Build: " + TelladexRepository.Instance.CurrentBuildNumber + ")",
							DM_Control.DM_Control.VERSION_STRING);
						toReturn += "<p>JSON " + TelladexRepository.Instance.Language.Value +
							": " + DuroLib.Instance.Root.Langentries.First (e => e.Langcode == TelladexRepository.Instance.Language.Value).Timestamp + "</p>";

						if((String)TelladexRepository.Instance.ControllerLoggingEnabled == true.ToString())
						{
							toReturn += "<p>Cook Controller Logging: ON</p>";
						}
					}
					else
					{
						toReturn += item.OuterHtml;
					}
                }
            }

            return toReturn + "</body></html>";
        }

        private static InfoScreen _instance = new InfoScreen();
    }
}
