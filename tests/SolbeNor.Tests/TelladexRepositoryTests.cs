/*
 * Runs the Telladex repository against a throwaway home directory and checks that what it writes
 * reaches the SQLite file and comes back. TestHome builds that directory once and seeds the
 * DuroLib folder with minimal app and language JSON. It then calls FirstInit and SecondInit on the
 * singleton, in that order. Tests change state through the singleton and read it back from
 * database.sqlite or from a fresh repository.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DM_Control;
using SQLite;
using Telladex.Core;
using Telladex.Core.Settings;
using Telladex.DataAccess;
using Telladex.Models;
using Telladex.Models.JSON;
using Telladex.Models.SQLiteTables;
using Xunit;

namespace SolbeNor.Tests
{
    /// <summary>
    /// The repository, its database and DuroLib are process-wide singletons, so one temporary
    /// home serves the whole run. As on the phone, the database and the unpacked library live in
    /// the personal folder (here $HOME/Documents).
    /// </summary>
    static class TestHome
    {
        /// <summary>
        /// Set on first access of TestHome, so constructing a test class prepares the home before
        /// any test body runs.
        /// </summary>
        public static readonly string Personal = Prepare();

        static string Prepare()
        {
            string home = Path.Combine(Path.GetTempPath(), "solbenor-tests-" + Guid.NewGuid().ToString("N"));
            string personal = Path.Combine(home, "Documents");
            Directory.CreateDirectory(Path.Combine(personal, "durolib"));
            // HOME is changed before the repository is first touched, so the personal folder
            // resolves to the temporary Documents directory.
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            // Setting the default thread culture as well makes threads started later use de-CH
            // too.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-CH");

            // One language entry, de-ch, whose file is written next with empty globals and
            // settings.
            File.WriteAllText(Path.Combine(personal, "durolib", "telladex-comfort-app.json"),
                "{\"Langentries\":[{\"Title\":\"Deutsch\",\"Langcode\":\"de-ch\",\"Timestamp\":0}],\"Image_Objects\":0}");
            File.WriteAllText(Path.Combine(personal, "durolib", "de-ch.json"), "{\"Globals\":{},\"Settings\":[]}");

            TelladexRepository.Instance.FirstInit();
            TelladexRepository.Instance.SecondInit();
            return personal;
        }

        /// <summary>
        /// A second repository, built like the first one at app start, that reads everything back
        /// from the database.
        /// </summary>
        public static TelladexRepository Reopened()
        {
            // The constructor is not public, so Activator builds a second instance beside the
            // singleton that reads the same database.
            var repository = (TelladexRepository)Activator.CreateInstance(typeof(TelladexRepository), nonPublic: true);
            repository.FirstInit();
            repository.SecondInit();
            return repository;
        }
    }

    public class TelladexRepositoryTests
    {
        readonly string _personal = TestHome.Personal;

        [Fact]
        public void ASettingIsStoredInTheDatabaseOfTheHomeFolderAndReadBack()
        {
            // Assigning Value stores it with no separate save, since the row is read below under
            // the key typeof(Altitude).ToString().
            TelladexRepository.Instance.Altitude.Value = "1500";

            using (var db = new SQLiteConnection(Path.Combine(_personal, "database.sqlite")))
                Assert.Equal("1500", db.Get<KeyValue>(typeof(Altitude).ToString()).Value);
            // The int conversion turns the stored string "1500" back into 1500.
            Assert.Equal(1500, (int)TestHome.Reopened().Altitude);
        }

        [Fact]
        public void PotSizeSurvivesANewRepository()
        {
            // The enum is stored as the text of its integer value.
            TelladexRepository.Instance.Potsize.Value = ((int)PotSize.DM22_8_L).ToString();

            Assert.Equal(PotSize.DM22_8_L, (PotSize)TestHome.Reopened().Potsize);
        }

        [Fact]
        public void ACookItemsDataIsDeletedWhileItsFavouritesCategoryIsEmpty()
        {
            var carrots = new DuroLibCookItem("9101", "Karotten", "icon", "iconFull", new List<Variant>()) { Kind = CookKind.SINGLE };
            TelladexRepository.Instance.SaveCookItemExtraData(carrots, false);
            // Confirms the favourites category has no children before the delete, as the test name
            // requires.
            Assert.Null(DuroLib.Instance.FavoriteCategoryCookTimes.Children);

            TelladexRepository.Instance.DeleteCookItemExtraData(carrots);

            // Load returns false once the extra data is gone.
            Assert.False(TelladexRepository.Instance.LoadCookItemExtraData(carrots, out _));
        }
    }
}
