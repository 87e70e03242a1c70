/*
 * Maps UI texts, image names and setting labels to fields of the language data loaded in
 * DuroLib.Instance.CurrentLanguage, grouped into nested static classes by topic. Values come
 * either straight from the Globals record or from a Setting entry found by its ID through
 * SettingGeneric, with the two message entries "G,Messages" and "G,Messages2" reached through the
 * SettingGlobalMessages properties. Nothing is cached: every call reads the language data again,
 * so the result follows whichever language is current at that moment. The parameterless string
 * methods match I18nString.TextDelegate, so an I18nString can re-run them when the language code
 * changes.
 */
using System.Linq;

using Telladex.Models.JSON;

using Telladex.Helpers;

namespace Telladex.Core.I18n
{
    public static class Texts
    {
		
		/// <summary>
		/// Each access runs a fresh SettingGeneric lookup instead of holding on to a Setting, so
		/// the entry always comes from the language that is current at call time.
		/// </summary>
		public static Setting SettingGlobalMessages { get { return SettingGeneric("G,Messages"); } }
        public static Setting SettingGlobalMessages2 { get { return SettingGeneric("G,Messages2"); } }
		
		/// <summary>
		/// Returns the first Setting of the current language whose ID equals id exactly, using
		/// string.Equals, which is ordinal and case-sensitive. So "G,messages" would not match
		/// "G,Messages", and a duplicated ID yields its earliest entry. When nothing matches, a
		/// newly constructed Setting is returned instead of null, so callers can read Title or
		/// AdditionalField members directly and get whatever a default Setting holds.
		/// </summary>
		public static Setting SettingGeneric(string id)
        {
			// Where is deferred, so Any and First below each start a new pass over Settings,
			// stopping at the first match.
			var settings = DuroLib.Instance.CurrentLanguage.Settings.Where(x => x.ID.Equals(id));
			
            if(settings.Any())
                return settings.First();
            else
                return new Setting();
        }

        /// <summary>
        /// Texts from the Globals record and the two message entries. Some methods pass the raw
        /// field through FirstUpper or Upper and others return it as stored. Two methods reading
        /// the same field can therefore differ in casing, as Yes and YesButton do with
        /// AdditionalField14.
        /// </summary>
        public static class General
        {
            
			/// <summary>
			/// SettingGlobalMessages2 resolves to the property of the enclosing Texts class; all
			/// nested classes share those outer properties and SettingGeneric.
			/// </summary>
			public static string Automatic() { return SettingGlobalMessages2.AdditionalField28.FirstUpper(); }
            public static string Back() { return DuroLib.Instance.CurrentLanguage.Globals.BackButton.FirstUpper(); }
            public static string Cancel() { return DuroLib.Instance.CurrentLanguage.Globals.CancelButton.FirstUpper(); }
            public static string Delete() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField6.FirstUpper(); }
            public static string Done() { return SettingGlobalMessages2.AdditionalField27; }
            public static string Exit() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField7.FirstUpper(); }
            public static string Fixed() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField8.FirstUpper(); }
            public static string Later() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField9.FirstUpper(); }
            public static string Next() { return SettingGlobalMessages2.AdditionalField23; }
            public static string NoButton() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField10.FirstUpper(); }
            /// <summary>
            /// Returns exactly the same value as NoButton, since both read AdditionalField10
            /// through FirstUpper.
            /// </summary>
            public static string No() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField10.FirstUpper(); }
			public static string Now() { return SettingGlobalMessages2.AdditionalField22; }
            public static string Instructions() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField25.FirstUpper(); }
            /// <summary>
            /// Passed through Upper, like SliderHomeCookSingle and SliderHomeCookRecipe, while the
            /// other entries here use FirstUpper or no conversion.
            /// </summary>
            public static string OK() { return DuroLib.Instance.CurrentLanguage.Globals.OkButton.Upper(); }
            public static string Pause() { return DuroLib.Instance.CurrentLanguage.Globals.PauseButton.FirstUpper(); }
            public static string Persons() { return SettingGlobalMessages2.AdditionalField18; }
            public static string Play() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField11; }
            public static string Rename() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField12; }
			public static string Revert() { return SettingGlobalMessages2.AdditionalField11; }
			public static string Refresh() { return SettingGlobalMessages2.AdditionalField26; }
            public static string Show() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField26; }
            public static string Start() { return DuroLib.Instance.CurrentLanguage.Globals.StartButton.FirstUpper(); }
            public static string Update() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField13; }
            public static string YesButton() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField14.FirstUpper(); }
            public static string Yes() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField14; }

            public static string Advice() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField15; }
			public static string Hint() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField29; }
            public static string Information() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField16; }
            public static string SettingUp() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField30; }
			public static string StartLater() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField17.FirstUpper(); }

            public static string Amount() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField18; }
            public static string Cool() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField3; }
            public static string Cook() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField2; }
            public static string CookManual() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField19.FirstUpper(); }
            public static string CookManualVerbose() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField20; }
            public static string SliderHomeCookSingle() { return DuroLib.Instance.CurrentLanguage.Globals.CategoriesButton.Upper(); }
            public static string SliderHomeCookRecipe() { return SettingGlobalMessages2.AdditionalField5.Upper(); }
            public static string CookTime() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField27; }
            public static string Effort() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField28; }
            public static string Favorites() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField21; }
            public static string HeatUp() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField1; }

            public static string Bluetooth() { return DuroLib.Instance.CurrentLanguage.Globals.BluetoothButton; }
            public static string CookProcess() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField22; }
            public static string Home() { return DuroLib.Instance.CurrentLanguage.Globals.HomeButton; }
            public static string Info() { return DuroLib.Instance.CurrentLanguage.Globals.HelpButton; }
            public static string LorriTor() { return DuroLib.Instance.CurrentLanguage.Globals.LorriTorButton; }
            /// <summary>
            /// A null, empty or whitespace-only URL in the language data falls back to the built-in
            /// CommonConsts.Misc.URL_KUHNRIKON.
            /// </summary>
            public static string LorriTorURL()
            {
                var url = DuroLib.Instance.CurrentLanguage.Globals.LorriTorURL;
                if (string.IsNullOrWhiteSpace(url))
                    return CommonConsts.Misc.URL_KUHNRIKON;
                else return url;
            }
            public static string Settings() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField23; }
            public static string Search() { return DuroLib.Instance.CurrentLanguage.Globals.SearchWindow; }
            public static string Sound() { return DuroLib.Instance.CurrentLanguage.Globals.AdditionalField24; }

            /// <summary>
            /// Cook navigation labels, all taken from the G,Messages2 entry. The numbered steps do
            /// not follow field order: Cook2Cook reads AdditionalField21 and Cook3Serve reads
            /// AdditionalField20.
            /// </summary>
            public static class CookNav
            {
                public static string Ingredients() { return SettingGlobalMessages2.AdditionalField6; }
                public static string Prepare() { return SettingGlobalMessages2.AdditionalField7; }
                /// <summary>
                /// General.Cook reads Globals.AdditionalField2, whereas this method reads
                /// AdditionalField8 of G,Messages2, so callers must qualify which class they mean.
                /// </summary>
                public static string Cook() { return SettingGlobalMessages2.AdditionalField8; }
				public static string CuttingStyle() { return SettingGlobalMessages2.AdditionalField9; }
                public static string ManualSetup() { return SettingGlobalMessages2.AdditionalField10; }
                public static string Cook1Prepare() { return SettingGlobalMessages2.AdditionalField19; }
                public static string Cook2Cook() { return SettingGlobalMessages2.AdditionalField21; }
                public static string Cook3Serve() { return SettingGlobalMessages2.AdditionalField20; }
            }

            /// <summary>
            /// Message texts drawn from both message entries. Most come from G,Messages; the audio,
            /// app-stop, BLE, new-device, intro and update-start-list texts come from G,Messages2.
            /// Moving a text between entries means changing which property its method reads,
            /// because SettingGeneric matches on the exact ID.
            /// </summary>
            public static class Messages
            {
                public static string AbortCook() { return SettingGlobalMessages.AdditionalField1; }
                public static string ActiveCookProcessPredefined() { return SettingGlobalMessages.AdditionalField24; }
                public static string ActiveCookProcessManual() { return SettingGlobalMessages.AdditionalField23; }
                public static string AudioTooLow() { return SettingGlobalMessages2.AdditionalField16; }
                public static string BeforeAppStop() { return SettingGlobalMessages2.AdditionalField17; }
                public static string BeginCookInstruction() { return SettingGlobalMessages.AdditionalField2; }
                public static string BLEOff() { return SettingGlobalMessages2.AdditionalField3; }
                public static string BLEConnecting() { return SettingGlobalMessages2.AdditionalField4; }
                public static string ChooseNewCookTime() { return SettingGlobalMessages.AdditionalField27; }
                public static string ChoosePotSize() { return SettingGlobalMessages.AdditionalField30; }
                public static string DeviceRename() { return SettingGlobalMessages.AdditionalField3; }
                public static string DeviceNotFound() { return SettingGlobalMessages.AdditionalField4; }
                public static string FoundNewDevice() { return SettingGlobalMessages2.AdditionalField2; }
                public static string FoundNewDeviceRename() { return SettingGlobalMessages2.AdditionalField1; }
                public static string FoundMultipleDevices() { return SettingGlobalMessages.AdditionalField28; }
                public static string IntroNotAllowed() { return SettingGlobalMessages2.AdditionalField25; }
                public static string PendingCookLater() { return SettingGlobalMessages.AdditionalField5; }
                public static string PendingCookProcess() { return SettingGlobalMessages.AdditionalField6; }
                public static string PotFillingsInfo() { return SettingGlobalMessages.AdditionalField26; }
                public static string SearchPlaceholder() { return SettingGlobalMessages.AdditionalField7; }
                public static string SearchDevice() { return SettingGlobalMessages.AdditionalField29; }
                public static string StartLater() { return SettingGlobalMessages.AdditionalField8; }
                public static string StartLaterLaunchManual() { return SettingGlobalMessages.AdditionalField9; }
                public static string StartLaterLaunchPredefined() { return SettingGlobalMessages.AdditionalField10; }
                public static string StartLaterNotificationManual() { return SettingGlobalMessages.AdditionalField11; }
                public static string StartLaterNotificationPredefined() { return SettingGlobalMessages.AdditionalField12; }
                public static string StartLaterRunningInfoManual() { return SettingGlobalMessages.AdditionalField13; }
                public static string StartLaterRunningInfoPredefined() { return SettingGlobalMessages.AdditionalField14; }
                public static string UpdateAbort() { return SettingGlobalMessages.AdditionalField15; }
                public static string UpdateAvailable() { return SettingGlobalMessages.AdditionalField16; }
                public static string UpdateCheck() { return SettingGlobalMessages.AdditionalField17; }
                public static string UpdateCheckError() { return SettingGlobalMessages.AdditionalField18; }
                public static string UpdateDone() { return SettingGlobalMessages.AdditionalField19; }
                public static string UpdateErrorRetry() { return SettingGlobalMessages.AdditionalField20; }
                public static string UpdateNotAllowed() { return SettingGlobalMessages.AdditionalField25; }
                public static string UpdateNotAvailable() { return SettingGlobalMessages.AdditionalField21; }
                public static string UpdateRunning() { return SettingGlobalMessages.AdditionalField22; }
				public static string UpdateStartListEntry() { return SettingGlobalMessages2.AdditionalField15; }
            }

			/// <summary>
			/// Labels for the settings screen, each read from a Setting whose ID starts with
			/// "Sets,". Title supplies the heading, and AdditionalFieldN supplies the options in
			/// the nested classes. Every method repeats the lookup, so listing four stove types
			/// plus their heading scans the settings five times.
			/// </summary>
			public static class GeneralSettings
			{
				public static string Language() { return SettingGeneric("Sets,Language").Title; }
                /// <summary>
                /// This ID and "Sets,Potsize" below have a lower-case second word. SettingGeneric
                /// compares case-sensitively, so changing that casing would only match an ID with
                /// the new casing, or fall back to an empty Setting.
                /// </summary>
                public static string SeaLevel() {  return SettingGeneric("Sets,Sealevel").Title; }
                /// <summary>
                /// Returns a composite format string rather than finished text, and the caller
                /// supplies the altitude as argument 0. If Unit were "m", the result is "{0} m",
                /// and string.Format with 500 gives "500 m". As an I18nString delegate with that
                /// argument, the formatting happens in TryTranslateCurrentText. A null Unit leaves
                /// "{0} ", which formats to "500 ".
                /// </summary>
                public static string SeaLevelUnit() { return "{0} " + SettingGeneric("Sets,Sealevel").Unit; }
                public static string StoveType() { return SettingGeneric("Sets,StoveType").Title; }
                public static string StoveLevels() {  return SettingGeneric("Sets,StoveLevels").Title; }
                /// <summary>
                /// Returns the whole Setting so the caller can read the level entries from its
                /// fields; unlike the other methods, it does not match TextDelegate.
                /// </summary>
                public static Setting StoveLevelEntries() { return SettingGeneric("Sets,StoveLevels"); }
                public static string BoostFunction() {  return SettingGeneric("Sets,BoostFunction").Title; }
				public static string PanSize() {  return SettingGeneric("Sets,Potsize").Title; }
                public static string AlarmTone() {  return SettingGeneric("Sets,AlarmTone").Title; }
				public static string Devices() {  return SettingGeneric("Sets,Devices").Title; }
				public static string DevicesActive() {  return SettingGeneric("Sets,Devices").AdditionalField1; }
				public static string DevicesSaved() {  return SettingGeneric("Sets,Devices").AdditionalField2; }

				/// <summary>
				/// Title is the heading, and fields 1 and 2 of "Sets,Temperature" are the two unit
				/// names. The field number alone decides which name each method returns.
				/// </summary>
				public static class TemperatureUnit
				{
					public static string Title() { return SettingGeneric("Sets,Temperature").Title; }
					public static string Celsius() { return SettingGeneric("Sets,Temperature").AdditionalField1; }
					public static string Fahrenheit() { return SettingGeneric("Sets,Temperature").AdditionalField2; }
				}

				public static class StoveTypes
				{
					public static string Induction() { return SettingGeneric("Sets,StoveType").AdditionalField1; }
					public static string Ceramic() { return SettingGeneric("Sets,StoveType").AdditionalField2; }
					public static string CastIron() { return SettingGeneric("Sets,StoveType").AdditionalField3; }
					public static string Gas() { return SettingGeneric("Sets,StoveType").AdditionalField4; }
				}

				/// <summary>
				/// Read from the same "Sets,Potsize" entry as PanSize, whose Title serves as the
				/// heading; the three sizes follow fields 1 to 3.
				/// </summary>
				public static class PanSizeEntries
				{
					public static string Size4L() { return SettingGeneric("Sets,Potsize").AdditionalField1; }
					public static string Size6L() { return SettingGeneric("Sets,Potsize").AdditionalField2; }
					public static string Size8L() { return SettingGeneric("Sets,Potsize").AdditionalField3; }
				}

                public static class ToneKinds
                {
                    public static string None() { return SettingGeneric("Sets,AlarmTone").AdditionalField1; }
                    public static string CookInstructions() { return SettingGeneric("Sets,AlarmTone").AdditionalField2; }
                }
			}
        }

        /// <summary>
        /// Wizard pages WS1 to WS8. Each page's image name comes from the Pic field of its entry
        /// and its text from AdditionalField3. Only pages 3, 4 and 7 have an extra alert text, in
        /// AdditionalField4. A missing page entry yields a default Setting, so that page gets
        /// whatever a default Setting holds.
        /// </summary>
        public static class Intro
        {
            public static string Page1WelcomeImage() { return SettingGeneric("WS1").Pic; }
            public static string Page2LangSettingImage() { return SettingGeneric("WS2").Pic; }
            public static string Page3StoveSettingImage() { return SettingGeneric("WS3").Pic; }
            public static string Page4AltitudeSettingImage() { return SettingGeneric("WS4").Pic; }
            public static string Page5NotificationHintImage() { return SettingGeneric("WS5").Pic; }
            public static string Page6BluetoothHintImage() { return SettingGeneric("WS6").Pic; }
            public static string Page7UsageStatsImage() { return SettingGeneric("WS7").Pic; }
            public static string Page8EndImage() { return SettingGeneric("WS8").Pic; }
            public static string Page1Welcome() { return SettingGeneric("WS1").AdditionalField3; }
            public static string Page2LangSetting() { return SettingGeneric("WS2").AdditionalField3; }
            public static string Page3StoveSetting() { return SettingGeneric("WS3").AdditionalField3; }
            public static string Page3StoveSettingAlert() { return SettingGeneric("WS3").AdditionalField4; }
            public static string Page4AltitudeSetting() { return SettingGeneric("WS4").AdditionalField3; }
            public static string Page4AltitudeSettingAlert() { return SettingGeneric("WS4").AdditionalField4; }
            public static string Page5NotificationHint() { return SettingGeneric("WS5").AdditionalField3; }
            public static string Page6BluetoothHint() { return SettingGeneric("WS6").AdditionalField3; }
            public static string Page7UsageStats() { return SettingGeneric("WS7").AdditionalField3; }
            public static string Page7UsageStatsAlert() { return SettingGeneric("WS7").AdditionalField4; }
            public static string Page8End() { return SettingGeneric("WS8").AdditionalField3; }
            /// <summary>
            /// Unlike the page methods, reads G,Messages2 rather than a WS entry.
            /// </summary>
            public static string StartWizard() { return SettingGlobalMessages2.AdditionalField24; }
        }

        /// <summary>
        /// Cook setting headings come from "Cooksets," entries via Title, and the nested classes
        /// read their choices from AdditionalFieldN of the same entry. StyleOfFood reads
        /// "Cooksets,StyleOfFoods", with a final s.
        /// </summary>
        public static class CookSettings
        {
            public static string Time() { return SettingGeneric("Cooksets,Time").Title; }

            public static string Temperature() { return SettingGeneric("Cooksets,Temperature").Title; }

            public static string FoodAmount() { return SettingGeneric("Cooksets,Foodamount").Title; }

            public static string Sieve() { return SettingGeneric("Cooksets,Sieve").Title; }

            public static string SteamRelease() { return SettingGeneric("Cooksets,SteamRelease").Title; }

            public static string StyleOfFood() { return SettingGeneric("Cooksets,StyleOfFoods").Title; }

            /// <summary>
            /// The five levels follow the field order 1 to 5, from Min to Max.
            /// </summary>
            public static class FoodAmounts
            {
                public static string Min() { return SettingGeneric("Cooksets,Foodamount").AdditionalField1; }
                public static string OneThird() { return SettingGeneric("Cooksets,Foodamount").AdditionalField2; }
                public static string Half() { return SettingGeneric("Cooksets,Foodamount").AdditionalField3; }
                public static string TwoThirds() { return SettingGeneric("Cooksets,Foodamount").AdditionalField4; }
                public static string Max() { return SettingGeneric("Cooksets,Foodamount").AdditionalField5; }
            }

            /// <summary>
            /// Each option has its hint in the next field: With is 1 and WithHint 2, Without is 3
            /// and WithoutHint 4.
            /// </summary>
            public static class SieveUsages
            {
                public static string With() { return SettingGeneric("Cooksets,Sieve").AdditionalField1; }
                public static string WithHint() { return SettingGeneric("Cooksets,Sieve").AdditionalField2; }
                public static string Without() { return SettingGeneric("Cooksets,Sieve").AdditionalField3; }
                public static string WithoutHint() { return SettingGeneric("Cooksets,Sieve").AdditionalField4; }
            }

            public static class SteamReleases
            {
                public static string Fast() { return SettingGeneric("Cooksets,SteamRelease").AdditionalField1; }
                public static string Slow() { return SettingGeneric("Cooksets,SteamRelease").AdditionalField2; }
                public static string Passive() { return SettingGeneric("Cooksets,SteamRelease").AdditionalField3; }
            }

            public static class StyleOfFoods
            {
                public static string SmallPieces() { return SettingGeneric("Cooksets,StyleOfFoods").AdditionalField1; }
                public static string BigPieces() { return SettingGeneric("Cooksets,StyleOfFoods").AdditionalField2; }
                public static string Pasty() { return SettingGeneric("Cooksets,StyleOfFoods").AdditionalField3; }
                public static string Liquid() { return SettingGeneric("Cooksets,StyleOfFoods").AdditionalField4; }
            }

            /// <summary>
            /// The exception in this class: these levels come from fields 12 to 14 of G,Messages2,
            /// not from a "Cooksets," entry.
            /// </summary>
            public static class GasStoveLevels
            {
                public static string Low() { return SettingGlobalMessages2.AdditionalField12; }
                public static string Mid() { return SettingGlobalMessages2.AdditionalField13; }
                public static string High() { return SettingGlobalMessages2.AdditionalField14; }
            }
        }
    }
}
