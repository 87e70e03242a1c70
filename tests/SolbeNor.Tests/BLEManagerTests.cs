/*
 * Checks the RSSI bounds at their edges: -69 is good, -70 and -84 are moderate, and -85 is bad, so
 * each bound falls into the weaker class.
 */
using Telladex.Communication;
using Xunit;

namespace SolbeNor.Tests
{
    public class BLEManagerTests
    {
        [Theory]
        [InlineData(-69, BLEManager.BLE_RECEPTION.GOOD)]
        [InlineData(-70, BLEManager.BLE_RECEPTION.MODERATE)]
        [InlineData(-84, BLEManager.BLE_RECEPTION.MODERATE)]
        [InlineData(-85, BLEManager.BLE_RECEPTION.BAD)]
        public void ConvertRSSIUsesStrictBounds(int rssi, BLEManager.BLE_RECEPTION expected)
        {
            Assert.Equal(expected, BLEManager.ConvertRSSI(rssi));
        }
    }
}
