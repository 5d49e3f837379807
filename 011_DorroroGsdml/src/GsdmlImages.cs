/*
 * Wraps the list of image entries; the constructor starts it empty rather than null.
 */
using Dorroro.Utilities.SerializableCollections;
using System;
using System.Xml.Serialization;

namespace Dorroro.Gsdml {
    [Serializable]
    public class GsdmlImages {
        public GsdmlImages() {
            ImageList = new SerializableCollection<IGsdmlImage>();
        }
        public SerializableCollection<IGsdmlImage> ImageList { get; set; }
    }
}
