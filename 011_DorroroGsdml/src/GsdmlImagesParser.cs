using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Dorroro.Gsdml.Interfaces;
using Dorroro.Utilities.SerializableCollections;
using Velteza.Services.Xml;

namespace Dorroro.Gsdml {
    /// <summary>
    /// A parser for the GSDML image catalog.
    /// </summary>
    public class GsdmlImagesParser : IGsdmlImageParser {
        readonly XmlSerializer serializer;
        readonly string imagesFileName = "Images.xml";

        /// <summary>
        /// Leaves the serializer and Images unset; LoadImages, SaveImages, AddImage and GetImage
        /// need the directory constructor.
        /// </summary>
        public GsdmlImagesParser() { }

        public GsdmlImagesParser(string directory) : this() {

            serializer = XmlService.CreateInstanceOfXmlSerializer(typeof(GsdmlImages));
            LoadImages(directory);
        }
        public GsdmlImages Images { get; set; }

        /// <summary>
        /// Loads images from the GSDML image catalog.
        /// </summary>
        /// <param name="directory">The directory</param>
        public void LoadImages(string directory) {
            // A missing Images.xml yields an empty catalog rather than an error. In either case
            // Images is replaced.
            var path = Path.Combine(directory, imagesFileName);

            if (File.Exists(path)) {
                using (StreamReader streamReader = new StreamReader(path)) {
                    GsdmlImages images = (GsdmlImages)serializer.Deserialize(streamReader);
                    Images = images;
                }
            } else {
                Images = new GsdmlImages();

            }
        }

        /// <summary>
        /// Saves the images to the GSDML image catalog.
        /// </summary>
        /// <param name="directory">The directory</param>
        public void SaveImages(string directory) {
            // Overwrites the whole catalog file with the current Images.
            using(StreamWriter streamWriter = new StreamWriter(Path.Combine(directory, imagesFileName))) {
                serializer.Serialize(streamWriter, Images);
            }
        }

        /// <summary>
        /// Adds a new image to the GSDML image catalog and saves the catalog.
        /// </summary>
        /// <param name="directory">The directory</param>
        public void AddImage(string directory, IGsdmlImage newImage) {
            // Entries are keyed by VendorId, DeviceId and OrderNumber, compared case-sensitively.
            // An existing entry only gets its FileName replaced; otherwise the new image is added.
            // The catalog is saved in both cases.
            var filteredList = Images.ImageList.Where(p => p.DeviceId == newImage.DeviceId && p.VendorId == newImage.VendorId).ToList();

            var imageEntry = filteredList.FirstOrDefault();

            if (filteredList.Any()) {
                imageEntry = filteredList.FirstOrDefault(p => p.OrderNumber == newImage.OrderNumber);
            }

            if(imageEntry == null) {
                Images.ImageList.Add(newImage);
            } else {
                imageEntry.FileName = newImage.FileName;
            }

            SaveImages(directory);
        }


        /// <summary>
        /// Gets the file name of the image for the given VendorId and DeviceId
        /// </summary>
        /// <param name="vendorId">The vendorId</param>
        /// <param name="deviceId">The deviceId</param>
        /// <param name="orderNumber">The order number</param>
        /// <returns>The name of the image</returns>
        public string GetImage(string vendorId, string deviceId, string orderNumber) {
            // A single match on vendor and device is returned whatever its order number. With
            // several matches, only an exact order number counts. No match gives an empty string.
            var filteredList = Images.ImageList.Where(p => p.DeviceId == deviceId && p.VendorId == vendorId).ToList();

            var image = filteredList.FirstOrDefault();

            if (filteredList.Count() > 1) {
                image = filteredList.FirstOrDefault(p => p.OrderNumber == orderNumber);    
            }

            string imageName = string.Empty;

            if (image != null) {
                imageName = image.FileName;
            }

            return imageName;
        }
    }
}
