using System.Linq;
using System.Text;
using Dorroro.Core.IoLink.DataProcessors;
using Dorroro.Domain;
using PcapDotNet.Packets.PnioCm.IoLink;
using Xunit;

namespace Dorroro.Tests.IoLink
{
    public class IolCallDataTests
    {
        /// <summary>
        /// The answer to an IO-Link call read: extended function number, port, FI index 0xFE4A,
        /// control (read response), the device parameter index, subindex, then the data.
        /// </summary>
        private static IolCallRead Answer(byte port, ushort index, string text) =>
            new IolCallRead(new byte[] { 0x08, port, 0xFE, 0x4A, 0x80, (byte)(index >> 8), (byte)index, 0x00 }
                .Concat(Encoding.ASCII.GetBytes(text)).Concat(new byte[] { 0, 0 }).ToArray());

        [Fact]
        public void CallAnswersFillTheIdentificationOfThePortsDevice()
        {
            var port = new PortConfiguration { PortNumber = 2, VendorId = 0x0136 };
            var processor = new IolCallDataProcessor();

            processor.Process(Answer(2, 0x12, "O5D100"), port);
            processor.Process(Answer(2, 0x15, "000012345678"), port);
            processor.Process(Answer(2, 0x17, "V1.2"), port);

            Assert.Equal("O5D100", port.ProductName);
            Assert.Equal("000012345678", port.SerialNumber);
            Assert.Equal("V1.2", port.FirmwareRevision);
        }
    }
}
