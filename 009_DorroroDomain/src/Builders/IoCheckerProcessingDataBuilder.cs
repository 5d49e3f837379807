/*
 * Collects the settings for an IO check run through settable properties, and Build turns them into
 * an IIoCheckerProcessingData. Build copies every property unchanged except SendClock. A SendClock
 * of zero becomes DefaultSendClock. Each Build call returns a new object, so one builder can
 * produce several results.
 */
namespace Dorroro.Domain.Builders
{
    using Interfaces;

    public class IoCheckerProcessingDataBuilder
    {
        /// <summary>
        /// Build uses this value when SendClock is still 0, which is the default for an int
        /// property that is never set.
        /// </summary>
        public const int DefaultSendClock = 32;

        /// <summary>
        /// Only NameOfStation and CapturePath get non-null defaults here. The other string
        /// properties stay null until a caller sets them.
        /// </summary>
        public IoCheckerProcessingDataBuilder()
        {
            this.NameOfStation = "Controller";
            this.CapturePath = string.Empty;
        }

        public string NameOfStation { get; set; }

        public string IpAddress { get; set; }

        public string Mask { get; set; }

        public bool UseFailSafe { get; set; }

        public string MacAddress { get; set; }

        public string PcioxEndpointAddress { get; set; }

        public int SendClock { get; set; }

        public string CapturePath { get; set; }
        
        public string ConfigurationPath { get; set; }

        public IIoCheckerProcessingData Build()
        {
            // For example, SendClock 0 becomes 32, and 16 stays 16. A negative value is not
            // replaced, because only exactly 0 triggers the default.
            return new IoCheckerProcessingData
            {
                NameOfStation = this.NameOfStation,
                IpAddress = this.IpAddress,
                Mask = this.Mask,
                UseFailSafe = this.UseFailSafe,
                MacAddress = this.MacAddress,
                PcioxEndpointAddress = this.PcioxEndpointAddress,
                SendClock = this.SendClock == 0 ? DefaultSendClock : this.SendClock,
                CapturePath = this.CapturePath,
                ConfigurationPath = this.ConfigurationPath
            };
        }
    }
}
