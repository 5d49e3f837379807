using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Dorroro.Common.Interfaces;
using Velteza.Common;
using Velteza.Scanner.Processing.Domain;

namespace Dorroro.Core.VendorManager
{
    /// <summary>
    /// The IO-Link vendor table, read from "IoLinkVendors.xml" beside the program
    /// (&lt;IoLinkVendors&gt;&lt;Vendor Id="..." CompanyName="..."/&gt;...). Without the file, or for a
    /// vendor id it does not list, the company name is empty.
    /// </summary>
    public class VendorTableManager : IVendorTableManager
    {
        public const string DefaultFileName = "IoLinkVendors.xml";

        private readonly Dictionary<int, IIoLinkVendorInfo> ioLinkVendors = new Dictionary<int, IIoLinkVendorInfo>();

        public VendorTableManager()
            : this(Path.Combine(ApplicationPaths.ExeFolderPath, DefaultFileName))
        {
        }

        internal VendorTableManager(string filePath)
        {
            if (File.Exists(filePath))
            {
                foreach (var vendor in XDocument.Load(filePath).Descendants("Vendor"))
                {
                    var vendorId = (int)vendor.Attribute("Id");
                    ioLinkVendors[vendorId] = new IoLinkVendorInfo(vendorId, (string)vendor.Attribute("CompanyName") ?? string.Empty);
                }
            }
        }

        public IIoLinkVendorInfo GetIoLinkVendorInfo(int vendorId)
        {
            return ioLinkVendors.TryGetValue(vendorId, out var vendor) ? vendor : new IoLinkVendorInfo(vendorId, string.Empty);
        }
    }
}
