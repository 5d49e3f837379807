namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The PROFIenergy data of a device.
    /// </summary>
    public interface IScannerProfiEnergyData
    {
        bool IsProfiEnergyChecked { get; set; }

        bool IsProfiEnergySupported { get; set; }

        int ProfiEnergySlot { get; set; }

        IScannerDevicePemStatus PemStatus { get; set; }

        IScannerPeVersion Version { get; set; }

        /// <summary>
        /// SupportedModes and ServiceRequestIds are settable, so a reader can replace a whole list.
        /// </summary>
        IList<IPeMode> SupportedModes { get; set; }

        IList<IScannerPeServiceRequestId> ServiceRequestIds { get; set; }

        IPeMeasurement Measurement { get; set; }
    }
}
