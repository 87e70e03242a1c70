using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.DataAccess;
using Telladex.Helpers;
using Xunit;

namespace SolbeNor.Tests
{
    /// <summary>
    /// The app language on a library this test writes into the temporary home, as a downloaded
    /// library: each language names the settings title in its own words.
    /// </summary>
    public class LanguageTests : IDisposable
    {
        static void WriteLibrary(params string[] langcodes)
        {
            string folder = Path.Combine(TestHome.Personal, "durolib");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "telladex-comfort-app.json"), "{\"Langentries\":["
                + string.Join(",", langcodes.Select(l => "{\"Title\":\"" + l + "\",\"Langcode\":\"" + l + "\",\"Timestamp\":0}")) + "],\"Image_Objects\":0}");
            foreach (string l in langcodes)
                File.WriteAllText(Path.Combine(folder, l + ".json"), "{\"Globals\":{\"AdditionalField23\":\"Settings " + l + "\"},\"Settings\":[]}");

            // As at an app start: the repository finds the library, DuroLib is built on its path.
            var repository = (TelladexRepository)Activator.CreateInstance(typeof(TelladexRepository), nonPublic: true);
            TelladexRepository.Instance.LastDuroLibPath.Value = repository.LastDuroLibPath.Value;
            typeof(DuroLib).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(DuroLib), nonPublic: true));
        }

        /// <summary>The app started anew on the library: a repository that reads the database again.</summary>
        static TelladexRepository Started()
        {
            var repository = (TelladexRepository)Activator.CreateInstance(typeof(TelladexRepository), nonPublic: true);
            repository.FirstInit();
            repository.SecondInit();
            return repository;
        }

        // The temporary home is made first: it sets the culture of the whole run (de-CH).
        readonly string _home = TestHome.Personal;
        readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
            WriteLibrary("de-ch");
            Started().Language.Value = "de-ch";
        }

        [Theory]
        [InlineData("fr-CH", "fr-ch")] // the phone's language
        [InlineData("fr-FR", "fr-ch")] // its language in another country
        [InlineData("it-IT", "de-ch")] // none of them: the default language
        public void TheBestLanguageIsThePhonesThenItsLanguageThenTheDefault(string phone, string expected)
        {
            WriteLibrary("en-gb", "fr-ch", "de-ch");
            CultureInfo.CurrentCulture = new CultureInfo(phone);

            Assert.Equal(expected, LangChoose.BestCaseLangCode);
        }

        [Fact]
        public void WithoutTheDefaultLanguageTheFirstOfTheLibraryIsBest()
        {
            WriteLibrary("fr-ch", "en-gb");
            CultureInfo.CurrentCulture = new CultureInfo("it-IT");

            Assert.Equal("fr-ch", LangChoose.BestCaseLangCode);
        }

        [Fact]
        public void AChosenLanguageShowsAtOnce()
        {
            WriteLibrary("de-ch", "fr-ch");
            var app = Started();

            app.Language.Value = "fr-ch";
            Assert.Equal("Settings fr-ch", Texts.General.Settings());
            app.Language.Value = "de-ch";
            Assert.Equal("Settings de-ch", Texts.General.Settings());
        }

        [Fact]
        public void AStoredLanguageTheLibraryNoLongerHasFallsBackToTheBestOne()
        {
            WriteLibrary("de-ch", "fr-ch");
            Started().Language.Value = "fr-ch";
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            WriteLibrary("de-ch", "en-gb");

            Started();
            Assert.Equal("Settings en-gb", Texts.General.Settings());
            Assert.Equal("en-gb", TelladexRepository.Langcode);
        }
    }
}
