using System;
using System.ComponentModel;
using Sinetplan.Domain.Interfaces;
using Dorroro.Domain;

namespace Sinetplan.Domain.TypePlates
{
  /// <summary>
  /// A flow template: the traffic parameters of one kind of flow, plus its descriptive data and the
  /// file it is stored in.
  /// </summary>
  public interface IAnpTypePlate : ILibraryType, IViewProperties, INotifyPropertyChanged
  {
    /// <summary>
    /// Set for templates shipped with the tool rather than made by a user.
    /// </summary>
    bool IsSiemensProvided { get; set; }

    string Name { get; set; }

    string Category { get; set; }

    string Description { get; set; }

    string Version { get; set; }

    string Author { get; set; }

    string Company { get; set; }

    DateTime CreationDate { get; }

    DateTime ModificationDate { get; set; }

    string Product { get; set; }

    string ProductVersion { get; set; }

    string ProductCompany { get; set; }

    /// <summary>
    /// Together with Burst and SustainableRate, these are the values a flow-template validator
    /// checks.
    /// </summary>
    long MaxPacketSize { get; set; }

    long Burst { get; set; }

    long SustainableRate { get; set; }

    /// <summary>
    /// The file name of the typeplate, e.g. TypePlate1.xml
    /// </summary>
    string FileName { get; set; }

    /// <summary>
    /// The absolute path to the typeplate file, e.g. C:\Users\{Username}\AppData\Roaming\Siemens\Sinetplan\Typeplates\xyz.xml
    /// </summary>
    string FilePath { get; set; }

    /// <summary>
    /// The hash ot the type-plate
    /// </summary>
    string Hash { get; set; }

    /// <summary>
    /// Defines the priority of a flow
    /// </summary>
    FlowPriority TrafficClass { get; set; }

    /// <summary>
    /// Defines the transmission type of a flow
    /// </summary>
    TransmissionType TransmissionType { get; set; }

    /// <summary>
    /// Marks a template whose data could not be used as it stands.
    /// </summary>
    bool Error { get; set; }
    IpProtocol Protocol { get; set; }


  }

}
