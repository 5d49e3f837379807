using System.ComponentModel;
using Sinetplan.Domain.Interfaces;
using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;

namespace Sinetplan.Domain.SwitchDescriptions
{
  /// <summary>
  /// Describes one switch model: its identity, its forwarding behaviour, its interfaces and ASIC
  /// groups, and its texts in several languages.
  /// </summary>
  public interface IAnpSwitchDescription : INotifyPropertyChanged, ILibraryType, IViewProperties
  {

    /// <summary>
    /// Path of an image held in a temporary location for display.
    /// </summary>
    string TempImagePath { get; set; }

    string SinetplanVersion { get; set; }

    /// <summary>
    /// Has no setter; RefreshDescription is the member that recomputes it.
    /// </summary>
    string Description { get; }

    #region Gerätebeschreibung

    /// <summary>
    /// Modelliername
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Configuration
    /// </summary>
    string ConfigurationName { get; set; }

    /// <summary>
    /// Configuration Version
    /// </summary>
    string ConfigurationVersion { get; }


    /// <summary>
    /// Softwareversion
    /// </summary>
    string SoftwareVersion { get; set; }

    /// <summary>
    /// Bestellnummer
    /// </summary>
    string OrderNumber { get; set; }

    /// <summary>
    /// Category
    /// </summary>
    string Category { get; set; }

    /// <summary>
    /// Main Family
    /// </summary>
    string MainFamily { get; set; }

    /// <summary>
    /// Product Family
    /// </summary>
    string ProductFamily { get; set; }

    /// <summary>
    /// die vendor ID, steht im EDH[22]
    /// </summary>
    string VendorId { get; set; }

    /// <summary>
    /// die device ID, steht im EDH[2]
    /// </summary>
    string DeviceId { get; set; }

    /// <summary>
    /// Erste Funktionale Rolle, kaskadiert, Linie, Stern
    /// </summary>
    SnpDeviceRole Role { get; set; }

    /// <summary>
    /// für Additionalsystem! der Hersteller
    /// </summary>
    string Vendor { get; set; }

    /// <summary>
    /// Hardwareversion
    /// </summary>
    string HardwareVersion { get; set; }

    /// <summary>
    /// Wie soll der Switch arbeiten.
    /// </summary>
    ForwardingMode ForwardingMode { get; set; }

    /// <summary>
    /// TextId of the Description, is used to translate the description in different cultures
    /// </summary>
    int DescriptionTextId { get; set; }

    /// <summary>
    /// Service=Gateway, DataSwitch, HoldFast, Hilscher
    /// </summary>
    string Type { get; set; }

    /// <summary>
    /// Dateiname AnpFile
    /// </summary>
    string FileName { get; set; }

    /// <summary>
    /// Dateipfad AnpFile
    /// </summary>
    string FilePath { get; set; }

    /// <summary>
    /// Hash des Switches
    /// </summary>
    string Hash { get; set; }


    /// <summary>
    /// A second hash value kept next to Hash.
    /// </summary>
    string HashV1 { get; set; }

    /// <summary>
    /// is encrypted or not
    /// </summary>
    bool IsEncrypted { get; set; }

    bool Error { get; set; }

    string Image { get; set; }

    bool IsHsync { get; set; }

    /// <summary>
    /// Gets the text for an id in the current culture, falling back to a default text when no
    /// translation exists.
    /// </summary>
    string GetTranslatedOrDefaultTextBasedOnId(int textId);

    string GetTranslatedText(int textId, string culture);


    #endregion


    /// <summary>
    /// Returns a copy; cloneViewProperties chooses whether view state such as selection or
    /// expansion is copied too.
    /// </summary>
    AnpSwitchDescription Clone(bool cloneViewProperties);


    void RefreshDescription();


    SerializableCollection<AnpSwitchInterface> InterfaceList { get; set; }

    SerializableCollection<Sinetplan.Domain.Languages.AnpLanguage> LanguageList { get; set; }

    SerializableCollection<AnpSwitchAsicGroup> AsicGroupList { get; set; }

    /// <summary>
    /// Read-only here, unlike on the flow template, so callers cannot mark a switch as shipped
    /// through this interface.
    /// </summary>
    bool IsSiemensProvided { get; }

    /// <summary>
    /// A name that is unique among switch descriptions, for lookups where Name alone may repeat.
    /// </summary>
    string UniqueName { get; }

  }

}
