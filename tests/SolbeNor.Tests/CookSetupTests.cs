/*
 * Builds cook setups for a recipe parsed from library JSON. Its single variant gives amounts for 2
 * and 4 persons (P2, P4) and per pot size: -1 for both in the 4 l pot, and 33 and 50 in the 6 l
 * pot. Each test first writes the pot size into the shared repository and disposes the setup when
 * done.
 */
using System.Collections.Generic;
using DM_Control;
using Telladex.Communication;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.DataAccess;
using Telladex.Models;
using Telladex.Models.JSON;
using Xunit;

namespace SolbeNor.Tests
{
    /// <summary>
    /// A recipe's setup as CookActivity builds it, for a recipe from library JSON: rice for 2 or 4
    /// persons that fits the 6 l pot only (the 4 l pot is too small for both).
    /// </summary>
    public class CookSetupTests
    {
        readonly string _home = TestHome.Personal;

        static DuroLibCookItem Risotto()
        {
            // The amount for 2 persons, "1 1/2", is a whole number followed by a fraction.
            var variant = JSONDownload.Deserialize<Variant>("{\"ID\":\"9001-1\",\"Time\":\"7\",\"Temperature\":\"119\",\"FoodType\":\"p\",\"PressureReleaseType\":\"f\","
                + "\"FoodAdditionalSlide2\":{\"AdditionalField4\":{\"RecipeName\":\"Risotto\","
                + "\"Ingredients\":{\"Amount\":{\"P2\":\"1 1/2\",\"P4\":\"3\"},\"Unit\":{\"Singular\":\"dl\",\"PluralBoth\":\"dl\"},\"Name\":{\"Singular\":\"Reis\",\"PluralBoth\":\"Reis\"}},"
                + "\"Preparation\":[],\"Cooking\":{\"Slide1\":[],\"Slide3\":[]},"
                + "\"Information\":{\"Effort\":{\"P2\":\"20\",\"P4\":\"25\"},\"Amounts\":[{\"Litre\":\"4\",\"P2\":\"-1\",\"P4\":\"-1\"},{\"Litre\":\"6\",\"P2\":\"33\",\"P4\":\"50\"}]}}}}");
            return new DuroLibCookItem("9001", "Risotto", "icon", "iconFull", new List<Variant> { variant });
        }

        [Fact]
        public void ARecipeTooBigForThePotKeepsThePreferredPersonsAndTheirInstruction()
        {
            // With the 4 l pot no person count fits, yet the setup keeps 2 persons and the
            // instruction for 2.
            TelladexRepository.Instance.Potsize.Value = ((int)PotSize.DM22_4_L).ToString();

            using (var setup = new CookSetup(CookKind.RECIPE, Risotto()))
            {
                Assert.Empty(setup.AvailablePersonsForCurrentPot);
                Assert.Equal(2, setup.Persons);
                Assert.Equal(2, setup.CurrentInstruction.NumberOfPersons);
            }
        }

        [Fact]
        public void ARecipeWithoutVariantsGivesASetupWithoutVariant()
        {
            TelladexRepository.Instance.Potsize.Value = ((int)PotSize.DM22_6_L).ToString();

            // An empty variant list yields a setup with no variant and no instruction, without
            // throwing.
            using (var setup = new CookSetup(CookKind.RECIPE, new DuroLibCookItem("9002", "Risotto", "icon", "iconFull", new List<Variant>())))
            {
                Assert.Null(setup.Variant);
                Assert.Null(setup.CurrentInstruction);
            }
        }

        [Fact]
        public void AnAmountOfAWholeNumberAndAFractionIsItsSum()
        {
            TelladexRepository.Instance.Potsize.Value = ((int)PotSize.DM22_6_L).ToString();

            using (var setup = new CookSetup(CookKind.RECIPE, Risotto()))
            {
                // Two persons select the P2 amount "1 1/2", read as 1 + 0.5 = 1.5 for the first
                // ingredient's minimum.
                setup.Persons = 2;
                Assert.Equal(1.5f, setup.CurrentInstruction.Ingredients[0].Min);
            }
        }
    }
}
