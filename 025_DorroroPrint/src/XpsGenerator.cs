/*
 * Writes a FixedDocument to an XPS file named after name inside path and returns the full file
 * path.
 */
using System.IO;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace Dorroro.Print
{
    public class XpsGenerator
    {
        public string SaveToXps(string path, string name, FixedDocument doc)
        {
            var filePath = Path.Combine(path, name + ".xps");
            // Removes any earlier file first; File.Delete does not throw when the file is absent.
            File.Delete(filePath);
            using (XpsDocument xpsDocument = new XpsDocument(filePath, FileAccess.Write))
            {
                XpsDocument.CreateXpsDocumentWriter(xpsDocument).Write(doc);
            }

            return filePath;
        }
    }
}
