/*
 * Checks the plain text FormattedTextHelper gives for a temperature and a duration. The unit is
 * set to Celsius first so the expected abbreviation matches. Minus five keeps its sign, and
 * exactly 24 hours reads "24 h 00 min", with the minutes written as two digits.
 */
using System;
using Android.App;
using Telladex.Core.Settings;
using Telladex.DataAccess;
using Xunit;

namespace SolbeNor.Tests
{
    /// <summary>
    /// The temperatures and durations the screens show, as plain text.
    /// </summary>
    public class FormattedTextHelperTests
    {
        readonly string _personal = TestHome.Personal;

        [Fact]
        public void ATemperatureBelowZeroIsShownWithItsSign()
        {
            TelladexRepository.Instance.TemperatureType.Value = ((int)TemperatureUnit.Unit.CELSIUS).ToString();

            Assert.Equal("-5 " + TelladexRepository.Instance.TemperatureType.Abbreviation,
                FormattedTextHelper.GetTemperature(Application.Context, -5f).ToString());
        }

        [Fact]
        public void ADurationOfExactly24HoursIsShownInHoursAndMinutes()
        {
            Assert.Equal("24 h 00 min", FormattedTextHelper.GetDuration(Application.Context, TimeSpan.FromHours(24)).ToString());
        }
    }
}
