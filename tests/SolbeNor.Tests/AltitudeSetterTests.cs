/*
 * Checks that the altitude setter, started before any location fix, takes the first fix's height
 * (1234 m gives 1230). It also checks that a later fix at 560 m leaves the 1500 the user set.
 */
using Android.App;
using Android.Simulation;
using Telladex.DataAccess;
using Xunit;

namespace SolbeNor.Tests
{
    public class AltitudeSetterTests
    {
        readonly string _personal = TestHome.Personal;

        [Fact]
        public void TheFirstFixSetsTheAltitudeAndALaterOneLeavesTheUsersChoice()
        {
            // As at the app start: no fix yet, so the setter waits for one.
            AltitudeSetter.Instance.SetAltitude(Application.Context);
            SimulatedDevices.SetLocation(46.95, 7.45, 1234);
            Assert.Equal(1230, (int)TelladexRepository.Instance.Altitude);

            TelladexRepository.Instance.Altitude.Value = "1500";
            SimulatedDevices.SetLocation(46.95, 7.45, 560);
            Assert.Equal("1500", TelladexRepository.Instance.Altitude.Value);
        }
    }
}
