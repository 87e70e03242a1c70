using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Device;
using Telladex.Core;
using Telladex.DataAccess;
using Telladex.Models;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// One phone per test process, as one app process runs on a phone: started once with a fresh
    /// data folder; the screens right after the start are kept for the test of the start.
    /// </summary>
    static class TestPhone
    {
        static readonly Lazy<Phone> _phone = new Lazy<Phone>(() =>
        {
            string data = Path.Combine(Path.GetTempPath(), "solbenor-device-" + Guid.NewGuid().ToString("N"));
            var phone = Phone.Start(data);
            StartScreen = phone.StartScreen;
            FirstScreen = phone.Screen();
            return phone;
        });

        /// <summary>
        /// The phone is offline: the app's library server is a loopback port where nothing
        /// listens, so an update check or download fails alike on every machine. The app reads
        /// SOLBENOR_LIBRARY_URL once, so it is set when the test assembly loads.
        /// </summary>
        [ModuleInitializer]
        internal static void TakeThePhoneOffline()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("SOLBENOR_LIBRARY_URL", "http://127.0.0.1:" + port + "/");
        }

        public static Phone Phone { get { return _phone.Value; } }

        public static string StartScreen { get; private set; }

        public static string FirstScreen { get; private set; }

        /// <summary>The number of the row showing the text in the list or slider named.</summary>
        public static int Row(string screen, string list, string text)
        {
            var rows = screen.Substring(screen.IndexOf(list + ": ", StringComparison.Ordinal)).Split('\n').Skip(1)
                .TakeWhile(l => Regex.IsMatch(l, @"^\s+\d+:"));
            return int.Parse(Regex.Match(rows.First(l => l.Contains("\"" + text + "\"")), @"\d+").Value);
        }

        /// <summary>The app started anew once the intro is done: the main screen.</summary>
        public static string MainScreen()
        {
            TelladexRepository.Instance.IntroShown.Value = true.ToString();
            Phone.Execute("close");
            return Phone.Execute("launch");
        }
    }

    public class AppStartTests
    {
        readonly Phone _phone = TestPhone.Phone;

        [Fact]
        public void AFreshStartGoesFromTheSplashToTheIntroAndOnceTheIntroIsShownToTheMainScreenWithTheLibrarysCategories()
        {
            Assert.StartsWith("== SplashActivity ==", TestPhone.StartScreen);
            Assert.StartsWith("== IntroActivity ==", TestPhone.FirstScreen);
            Assert.Contains("introBtnRight: button", TestPhone.FirstScreen);

            Assert.StartsWith("== MainActivity ==", TestPhone.MainScreen());

            string recipes = _phone.Execute("tap sliderButton");
            foreach (var category in DuroLib.Instance.RecipesHead().Children.Where(c => !c.IsFavoriteHead))
                Assert.Contains("\"" + category.Item.Caption.ToUpper() + "\"", recipes);
            string cookTimes = _phone.Execute("tap sliderButton#2");
            foreach (var category in DuroLib.Instance.CookTimesHead().Children.Where(c => !c.IsFavoriteHead))
                Assert.Contains("\"" + category.Item.Caption.ToUpper() + "\"", cookTimes);
        }

        [Fact]
        public void TheShippedLibraryGivesTheCookTimeAndRecipeTreesCaptionsWithTheirCategoryAndTheVariants()
        {
            var vegetables = DuroLib.Instance.CookTimesHead().Children.Single(c => c.Item.Caption == "Gemüse");
            var legumes = vegetables.Children.Single(c => c.Item.Caption == "Hülsenfrüchte");
            var lentils = (DuroLibCookItem)legumes.Children.Single().Item;
            Assert.Equal("Hülsenfrüchte, Linsen", lentils.VerboseCaption);
            var potatoes = (DuroLibCookItem)vegetables.Children.Single(c => c.Item.Caption == "Kartoffeln").Item;
            Assert.Equal("Kartoffeln", potatoes.VerboseCaption);
            Assert.Equal(new[] { "ganz", "gewürfelt" }, potatoes.Variants.Select(v => v.Caption));
            Assert.Equal(new[] { 12.0, 5.0 }, potatoes.Variants.Select(v => v.DurationOriginal.TotalMinutes));

            var mainDishes = DuroLib.Instance.RecipesHead().Children.Single(c => c.Item.Caption == "Hauptgerichte");
            Assert.Equal("Pilzrisotto", mainDishes.Children.Single().Item.Caption);
            Assert.DoesNotContain(DuroLib.Instance.CookTimesHead().Children, c => c.Item.Caption.Contains("Hauptgerichte"));

            // The same through the screens: the cook-times slider down to the potatoes, whose cook
            // screen offers their variants.
            TestPhone.MainScreen();
            _phone.Execute("tap sliderButton#2");
            string inVegetables = _phone.Execute("tap fragSliderRecyclerView#2 1");
            Assert.Contains("2: [legumes] \"HÜLSENFRÜCHTE\"", inVegetables);
            Assert.Contains("3: [potatoes] \"Kartoffeln\"", inVegetables);
            string cook = _phone.Execute("tap fragSliderRecyclerView#2 3");
            Assert.StartsWith("== CookActivity ==", cook);
            Assert.Contains("tvToolbarTitle: text \"Kartoffeln\"", cook);
            Assert.Contains("0: \"ganz\" [check_mark]", cook);
            Assert.Contains("1: \"gewürfelt\"", cook);
        }
    }
}
