/*
 * Holds the manual volume factor as text, with an untranslated title and an empty image path;
 * PrepareCookController.Manual parses its Value as a float.
 */
using Telladex.Core.I18n;
using Telladex.Models;

namespace Telladex.Core.Settings
{
    public class ManualVolumeFactor :
		SettingKind
	{		
        #region C'tor

        public ManualVolumeFactor(string value)
			: base(new System.Collections.Generic.KeyValuePair<string, string>(typeof(ManualVolumeFactor).ToString(), value),					
				Title, "")
		{
            // NOTE: no image is used
		}

        #endregion

        #region Getter

        static I18nString Title {
			get {			
				return new I18nString("Volume Factor");
			}
		}
		
		
		#endregion		
	}
}
