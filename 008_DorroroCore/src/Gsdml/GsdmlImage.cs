/*
 * Holds one record linking a vendor ID, device ID and order number to an image file name.
 * XmlSerializer writes each of these as an attribute of a GsdmlImage element.
 */
using System;
using System.Xml.Serialization;

namespace Dorroro.Core.Gsdml
{
    [Serializable]
    [XmlRoot(ElementName = "GsdmlImage")]
    public class GsdmlImage : IGsdmlImage
    {
        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances while deserializing.
        /// </summary>
        public GsdmlImage()
        {
        }

        public GsdmlImage(string vendorId, string deviceId, string orderNumber, string fileName)
        {
            VendorId = vendorId;
            DeviceId = deviceId;
            OrderNumber = orderNumber;
            FileName = fileName;
        }

        [XmlAttribute(AttributeName = "VendorId")]
        public string VendorId { get; set; }
        [XmlAttribute(AttributeName = "DeviceId")]
        public string DeviceId { get; set; }
        [XmlAttribute(AttributeName = "OrderNumber")]
        public string OrderNumber { get; set; }
        [XmlAttribute(AttributeName = "FileName")]
        public string FileName { get; set; }
    }
}
