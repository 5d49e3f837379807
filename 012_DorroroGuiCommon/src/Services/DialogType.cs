using System;

namespace Dorroro.Gui.Common.Services
{
  /// <summary>Enum to identify a type of Dialog</summary>
  [Serializable]
  public enum DialogType
  {
    /// <summary>Snapshot XML Save/Open Dialog</summary>
    Snapshot,
    /// <summary>XML Save/Open Dialog</summary>
    ModuleParams,
    /// <summary>Protocol CSV Save/Open Dialog</summary>
    Protocol,
    /// <summary>GSDml XML Save/Open Dialog</summary>
    Gsdml,
    /// <summary>Pcap Save/Open Dialog</summary>
    Pcap,
    /// <summary>Plugin Save/Open Dialog</summary>
    Plugin,
    /// <summary>Log Save/Open Dialog</summary>
    Log,
    /// <summary>CSV Save Dialog</summary>
    DeviceList,
    /// <summary>Svg export Save Dialog</summary>
    ImageExport,
    /// <summary>Export Images Save Dialog</summary>
    Images,
    /// <summary>Export generic XML Save/Open Dialog</summary>
    XmlFile,
    /// <summary>Export Csv Save Dialog</summary>
    Csv,
    /// <summary>Export PDF Save Dialog</summary>
    Pdf,
    /// <summary>Export TiaImport Save Dialog</summary>
    Tia,
    /// <summary>Export Aml Save Dialog</summary>
    Aml,
    /// <summary>Export CN Eds Save Dialog</summary>
    Eds,
    /// <summary>Export UDT Save Dialog</summary>
    Udt,
    /// <summary>Export MFCT Save Dialog</summary>
    MfctFile,
    /// <summary>Export CSV Save Dialog</summary>
    RecordSetFile,
    /// <summary>Export Firmware Update Save Dialog</summary>
    FirmwareUpdateFile,
  }
}
