/*
 * Root object that the parser reads from and writes to Images.xml, holding the list of image
 * records.
 */
using System;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Dorroro.Core.Gsdml
{
    [Serializable]
    public class GsdmlImages
    {
        public GsdmlImages()
        {
            ImageList = new SerializableCollection<IGsdmlImage>();
        }

        public SerializableCollection<IGsdmlImage> ImageList { get; set; }
    }
}
