using System.Linq;
using Dorroro.Domain.Utils;
using Dorroro.Exceptions;
using Xunit;

namespace Dorroro.Tests.Domain
{
    public class DeviceNameConverterTests
    {
        /// <summary>
        /// Only a name that is already valid has a fixed result. The other names are checked
        /// against the naming rules and the round trip.
        /// </summary>
        [Theory]
        [InlineData("plc-1.line-2", "plc-1.line-2")]
        [InlineData("PLC_1", null)]
        [InlineData("Gerät 5.Linie-2", null)]
        [InlineData("-io.xn--x", null)]
        public void DeviceNameBecomesAValidNameOfStationAndBack(string deviceName, string expectedNetworkName)
        {
            var networkName = DeviceNameConverter.GetNetworkDeviceName(deviceName);

            if (expectedNetworkName != null)
            {
                Assert.Equal(expectedNetworkName, networkName);
            }

            // Each dot-separated label holds 1 to 63 characters and neither starts nor ends with a
            // hyphen.
            Assert.All(networkName.Split('.'), label => Assert.True(label.Length > 0 && label.Length <= 63 && label[0] != '-' && label.Last() != '-'));
            Assert.True(networkName.All(c => (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.'));
            // Converting back must give the original name exactly, case and special characters
            // included.
            Assert.Equal(deviceName, DeviceNameConverter.GetOriginalDeviceName(networkName));
        }

        [Fact]
        public void NamesOutOfLengthAreRejectedOrKeptWithoutValidation()
        {
            var longLabel = new string('a', 64);
            // Five labels of 60 characters joined by 4 dots make 304 characters. Each label is
            // valid on its own, so only the total length can reject the name.
            var longName = string.Join(".", Enumerable.Repeat(new string('b', 60), 5));

            Assert.Throws<ValidationException>(() => DeviceNameConverter.GetNetworkDeviceName(longLabel));
            Assert.Throws<ValidationException>(() => DeviceNameConverter.GetNetworkDeviceName("a..b"));
            Assert.Throws<ValidationException>(() => DeviceNameConverter.GetNetworkDeviceName(longName));
            Assert.Equal(longLabel, DeviceNameConverter.GetNetworkDeviceNameWithoutValidation(longLabel));
            // A name that cannot be decoded comes back unchanged, and an empty name stays empty.
            Assert.Equal("xn--zz9", DeviceNameConverter.GetOriginalDeviceName("xn--zz9"));
            Assert.Equal(string.Empty, DeviceNameConverter.GetOriginalDeviceName(string.Empty));
        }
    }
}
