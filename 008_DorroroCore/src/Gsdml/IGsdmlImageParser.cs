/*
 * Declares loading, saving and adding image entries in a directory, and a lookup of an image by
 * vendor, device and order number.
 */
namespace Dorroro.Core.Gsdml
{
    public interface IGsdmlImageParser
    {
        void LoadImages(string directory);
        void SaveImages(string directory);
        void AddImage(string directory, IGsdmlImage newImage);
        string GetImage(string vendorId, string deviceId, string orderNumber);
    }
}
