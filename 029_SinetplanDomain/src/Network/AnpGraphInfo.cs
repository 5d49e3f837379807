using Sinetplan.Domain.Common;
using Dorroro.Domain;
using System.Xml.Serialization;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    ///     Device NES GraphInfo
    /// </summary>
    [System.Serializable]
    [XmlRoot(ElementName = "GraphInfo", DataType = "AnpGraphInfo")]
    public class AnpGraphInfo : AnpBase
    {
        /// <summary>
        /// Kept in the object and copied to Device when set, so the stored position survives even
        /// while no device is attached.
        /// </summary>
        private double x;
        private double y;
        private IDevice device;

        /// <summary>
        ///     Gets or sets the device
        /// </summary>
        [XmlIgnore]
        public IDevice Device
        {
            // Setting Device does not push the current X and Y onto it; only later X or Y
            // assignments reach the device.
            get { return device; }
            set
            {
                device = value;
                OnPropertyChanged("Device");
            }
        }

        /// <summary>
        ///     Gets or set Device X meta
        /// </summary>
        [XmlAttribute(AttributeName = "X")]
        public double X
        {
            get { return x; }
            set
            {
                x = value;
                // Mirrors the new coordinate onto the attached device, so diagram position and
                // device stay in step; with no device only the stored value changes.
                if (Device != null) Device.X = x;
                OnPropertyChanged("X");
            }
        }

        /// <summary>
        ///     Gets or set Device Y meta 
        /// </summary>
        [XmlAttribute(AttributeName = "Y")]
        public double Y
        {
            get { return y; }
            set
            {
                y = value;
                if (Device != null) Device.Y = y;
                OnPropertyChanged("Y");
            }
        }
    }
}
