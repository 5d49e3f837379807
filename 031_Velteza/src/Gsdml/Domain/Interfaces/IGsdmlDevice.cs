using System;
using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A device of a GSDML file (one per file).
    /// </summary>
    public interface IGsdmlDevice
    {
        ushort VendorId { get; set; }

        ushort DeviceId { get; set; }

        string VendorName { get; set; }

        string DeviceName { get; set; }

        string InfoText { get; set; }

        string InfoTextId { get; set; }

        string MainFamily { get; set; }

        string ProductFamily { get; set; }

        IList<string> OrderNumbers { get; set; }

        string FilePath { get; set; }

        DateTime FileDate { get; set; }

        string DeviceImage { get; set; }

        bool IsAddOn { get; set; }

        /// <summary>Tells listeners that the texts changed (after a language change).</summary>
        void UpdateData();
    }
}
