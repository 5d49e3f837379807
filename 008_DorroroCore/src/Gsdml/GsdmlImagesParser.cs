/*
 * Keeps an in-memory image catalog loaded from Images.xml in a directory and maps vendor ID,
 * device ID and order number to an image file name. The directory constructor builds the
 * serializer and then loads the file. AddImage updates or appends a record and rewrites the whole
 * file, while GetImage reads only the in-memory list.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Velteza.Services.Xml;

namespace Dorroro.Core.Gsdml
{
    public class GsdmlImagesParser : IGsdmlImageParser
    {
        private readonly XmlSerializer serializer;
        private readonly string imagesFileName = "Images.xml";

        public GsdmlImagesParser()
        {

        }

        public GsdmlImagesParser(string directory):this()
        {
            serializer = XmlService.CreateInstanceOfXmlSerializer(typeof (GsdmlImages));
            LoadImages(directory);
        }

        public GsdmlImages Images { get; set; }

        public void LoadImages(string directory)
        {
            var xmlFileName = Path.Combine(directory, imagesFileName);
            if (File.Exists(xmlFileName))
            {
                using (var reader = new StreamReader(xmlFileName))
                {
                    var images = (GsdmlImages) serializer.Deserialize(reader);
                    Images = images;
                }
            }
            else
            {
                // A missing file gives an empty catalog instead of an error, so the first AddImage
                // creates the file.
                Images = new GsdmlImages();
            }
        }

        public void SaveImages(string directory)
        {
            var xmlFileName = Path.Combine(directory, imagesFileName);
            using (var writer = new StreamWriter(xmlFileName))
            {
                serializer.Serialize(writer, Images);
            }
        }

        public void AddImage(string directory,IGsdmlImage newImage)
        {
            var filteredList = Images.ImageList.Where(p => p.DeviceId == newImage.DeviceId && p.VendorId == newImage.VendorId).ToList();
            var matchingImage = filteredList.FirstOrDefault();

            // Among records with the same vendor and device, only one with the same order number
            // is updated. For example, an existing (V1, D1, A) and a new (V1, D1, B) find no
            // match, so B is appended.
            if (filteredList.Any())
            {
                matchingImage = filteredList.FirstOrDefault(p => p.OrderNumber == newImage.OrderNumber);      
            }

            if (matchingImage == null)
                Images.ImageList.Add(newImage);
            else
            {
                matchingImage.FileName = newImage.FileName;
            }
            SaveImages(directory);
        }

        public string GetImage(string vendorId, string deviceId, string orderNumber)
        {
            var filteredList = Images.ImageList.Where(p => p.DeviceId == deviceId && p.VendorId == vendorId).ToList();
            var matchingImage = filteredList.FirstOrDefault();

            // With exactly one vendor/device match, its file name is returned whatever the order
            // number. Two or more matches are narrowed by order number, and no match returns an
            // empty string.
            if (filteredList.Count > 1)
            { 
                matchingImage = filteredList.FirstOrDefault(p => p.OrderNumber == orderNumber);            
            }
            var fineName = string.Empty;
            if (matchingImage != null)
                fineName = matchingImage.FileName;

            return fineName;
        }
    }
}
