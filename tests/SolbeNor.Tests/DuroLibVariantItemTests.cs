/*
 * Maps the one-letter codes of a variant's JSON to enums by building a cook item around one
 * Variant and reading its first variant item. The food type letters are l, s, b and p, and the
 * pressure release letters are s, f and p. Each theory holds the other letter fixed, so only one
 * code varies per case.
 */
using System.Collections.Generic;
using DM_Control;
using Telladex.Models;
using Telladex.Models.JSON;
using Xunit;

namespace SolbeNor.Tests
{
    public class DuroLibVariantItemTests
    {
        static DuroLibVariantItem FromJson(string foodType, string pressureReleaseType)
        {
            var variant = new Variant { ID = "v1", Time = "5", Temperature = "120", FoodType = foodType, PressureReleaseType = pressureReleaseType };
            return new DuroLibCookItem("c1", "Item", "icon", "iconFull", new List<Variant> { variant }).Variants[0];
        }

        [Theory]
        [InlineData("l", FoodKind.liquid)]
        [InlineData("s", FoodKind.small_pieces)]
        [InlineData("b", FoodKind.big_pieces)]
        [InlineData("p", FoodKind.pasty)]
        public void FoodTypeLettersGiveTheFoodKind(string letter, FoodKind expected)
        {
            Assert.Equal(expected, FromJson(letter, "f").FoodKind);
        }

        [Theory]
        [InlineData("s", Cooling.slow)]
        [InlineData("f", Cooling.fast)]
        [InlineData("p", Cooling.passive)]
        public void PressureReleaseLettersGiveTheCooling(string letter, Cooling expected)
        {
            Assert.Equal(expected, FromJson("b", letter).Cooling);
        }
    }
}
