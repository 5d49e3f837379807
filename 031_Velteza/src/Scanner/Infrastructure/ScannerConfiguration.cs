/*
 * Serializable network interface settings: output buffer size, sleep time and maximum traffic,
 * plus a localized name that is left out of XML. Equality and hashing look only at buffer size and
 * sleep time, so two configurations with 1024/10/500 and 1024/10/900 compare equal.
 */
using System;
using System.Xml.Serialization;
using Velteza.Services.Localization;

namespace Velteza.Scanner.Infrastructure
{
    /// <summary>
    /// Configuration for network interface
    /// </summary>
    [Serializable]
    public class ScannerConfiguration
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public ScannerConfiguration()
        {

        }

        /// <summary>
        /// Buffer size and sleep time stay 0, so every configuration built this way equals every
        /// other one built this way.
        /// </summary>
        public ScannerConfiguration(int outputMaxTraffic)
        {
            this.OutputMaxTraffic = outputMaxTraffic;
        }

        public ScannerConfiguration(int outputBufferSize, int outputSleepTime, int outputMaxTraffic)
        {
            this.OutputBufferSize = outputBufferSize;
            this.OutputSleepTime = outputSleepTime;
            this.OutputMaxTraffic = outputMaxTraffic;
        }

        /// <summary>
        /// Sets the three numeric values through the other constructor first, then wraps nameKey in
        /// TranslationData.
        /// </summary>
        public ScannerConfiguration(string nameKey, int outputBufferSize, int outputSleepTime, int outputMaxTraffic) : this(outputBufferSize, outputSleepTime, outputMaxTraffic)
        {
            this.NativeName = new TranslationData(nameKey, true);
        }

        /// <summary>
        /// Not written to or read from XML, so a deserialized configuration has a null NativeName.
        /// </summary>
        [XmlIgnore]
        public TranslationData NativeName { get; set; }

        public int OutputBufferSize { get; set; }

        public int OutputMaxTraffic { get; set; }

        public int OutputSleepTime { get; set; }

        public override bool Equals(object configuration)
        {
            // The is test is false for null, so comparing with null returns false instead of
            // throwing.
            if (configuration is ScannerConfiguration)
            {
                ScannerConfiguration nicConfig = configuration as ScannerConfiguration;
                return nicConfig.OutputBufferSize == this.OutputBufferSize && nicConfig.OutputSleepTime == this.OutputSleepTime;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // This uses the same fields as Equals, so configurations that are Equals hash alike.
            return Tuple.Create(this.OutputBufferSize, this.OutputSleepTime).GetHashCode();
        }
    }
}
