using System;
using System.ComponentModel;

namespace Sinetplan.Domain.Scripts
{
  /// <summary>
  /// Interface für Scripte
  /// </summary>
  public interface IAnpScript
  {
    /// <summary>
    /// Script Namen
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Script Beschreibung
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// Script Version
    /// </summary>
    string Version { get; set; }

    /// <summary>
    /// Autor des Scriptes
    /// </summary>
    string Author { get; set; }

    /// <summary>
    /// Hersteller des Scriptes
    /// </summary>
    string Company { get; set; }

    /// <summary>
    /// Datum der erstenerstellung
    /// </summary>
    DateTime CreationDate { get; }

    /// <summary>
    /// Datum der letzenerstenerstellung
    /// </summary>
    DateTime ModificationDate { get; set; }

    /// <summary>
    /// Script Quelltext
    /// </summary>
    string Source { get; set; }

    /// <summary>
    /// kompillierter Quelltext
    /// </summary>
    string Code { get; set; }

    /// <summary>
    /// Dateipfad des Scriptes
    /// </summary>
    string Path { get; set; }

    /// <summary>
    /// Notifies when a script has been changed but no saved
    /// </summary>
    bool IsChanged { get; set; }

    /// <summary>
    /// notifies when the script has been validated
    /// </summary>
    bool IsValidated { get; set; }

    /// <summary>
    /// Damit das ändern eines Scriptnamens angezeigt wird
    /// </summary>
    event PropertyChangedEventHandler PropertyChanged;
  }
}
