/*
 * Holds one port rate in megabits per second and derives the same rate in bytes per second.
 */
using System.Xml.Serialization;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    ///     Class for Supported port rate.
    /// </summary>
    [System.Serializable]
    [XmlRoot(ElementName = "AnpSupportedRate")]
    public class AnpSupportedRate : AnpBase, IAnpSupportedRate
    {
        private double rateInMbits;
        /// <summary>
        /// XmlSerializer uses this form; the rate stays 0 until it is set.
        /// </summary>
        public AnpSupportedRate()
        { }
        public AnpSupportedRate(double rateInMbits)
        {
            RateInMbits = rateInMbits;
        }

        /// <summary>
        ///     Gets or sets the supported port rate displayd in Mbsp.
        /// </summary>
        [XmlAttribute(AttributeName = "RateInMbits")]
        public double RateInMbits
        {
            get { return rateInMbits; }
            set
            {
                rateInMbits = value;
                OnPropertyChanged("RateInMbits");
            }
        }

        [XmlAttribute(AttributeName = "RateInBytes")]
        public double RateInBytes
        {
            // Divides by 8 for bytes, then multiplies by one million: 100 Mbit/s gives 100 / 8 *
            // 1,000,000 = 12,500,000. The value is computed on each read and has no setter.
            get { return rateInMbits / 8 * 1000000d; }
        }
    }
}
