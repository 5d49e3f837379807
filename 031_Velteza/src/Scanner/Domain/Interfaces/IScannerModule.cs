namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// A module plugged in a slot of a scanned device.
    /// </summary>
    public interface IScannerModule
    {
        uint Api { get; set; }

        ushort SlotNumber { get; set; }

        IScannerImData ImData { get; set; }

        void AddSubmodule(IScannerSubmodule submodule);

        string Name { get; set; }

        uint ModuleIdentNumber { get; set; }

        bool HasWhiteBaseUnit { get; set; }

        bool IsImRecordAvailable { get; set; }

        bool IsImRecordSupported { get; set; }

        IEnumerable<IScannerSubmodule> Submodules { get; }

        /// <summary>
        /// An IO-Link master's ports as its port configuration record lists them.
        /// </summary>
        IEnumerable<IScannerPortConfiguration> ScannerPortConfigurations { get; }

        void AddPortConfiguration(IScannerPortConfiguration portConfiguration);

        bool IsPortConfigurationAvailable { get; set; }

        bool IsPortConfigurationReadable { get; set; }
    }
}
