/*
 * Describes one image catalog entry that links a vendor id, device id and order number to an image
 * file name. XML serialization writes it as a GsdmlImage element with all four values as
 * attributes.
 */
using System;
using System.Xml.Serialization;
using Dorroro.Gsdml.Interfaces;

namespace Dorroro.Gsdml {
    
    [Serializable]
    [XmlRoot(ElementName = "GsdmlImage")]
    public class GsdmlImage : IGsdmlImage {

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading.
        /// </summary>
        public GsdmlImage() {

        }

        public GsdmlImage( string vendorId, string deviceId, string orderNumber, string fileName) { 
            this.VendorId = vendorId;
            this.DeviceId = deviceId;
            this.OrderNumber = orderNumber;
            this.FileName = fileName;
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
