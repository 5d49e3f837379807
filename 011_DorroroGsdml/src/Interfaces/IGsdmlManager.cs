using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.GsdmlParsers;
using Dorroro.Utilities.SerializableCollections;

namespace Dorroro.Gsdml.Interfaces
{
    /// <summary>
    /// Loads device description files and routes lookups to the right device.
    /// </summary>
    public interface IGsdmlManager
    {
        #region Properties
        /// <summary>
        /// Returns the devices that are loaded
        /// </summary>
        SerializableCollection<IGsdmlDevice> Devices { get; }


        /// <summary>
        /// Merkt sich welche GsdmlDevices geändert wurden
        /// </summary>
        List<String> UpdatedFiles { get; }

        /// <summary>
        /// Merkt sich welche GsdmlDevices neu hinzugefügt wurden
        /// </summary>
        List<String> AddedFiles { get; }

        /// <summary>
        /// Merkt sich welche GsdmlDevices direkt übersprungen wurden, da diese nicht die Kriterien erfüllt haben
        /// </summary>
        List<String> OlderFiles { get; }

        /// <summary>
        /// Merkt sich welche GsdmlDevices direkt übersprungen wurden, da diese nicht die Kriterien erfüllt haben
        /// </summary>
        List<String> OtherFiles { get; }

        /// <summary>
        /// Merkt sich welche GsdmlDevices direkt übersprungen wurden, da diese nicht die Kriterien erfüllt haben
        /// </summary>
        List<String> DirFileNames { get; }

        /// <summary>        
        /// Merkt sich welche GsdmlDevices nicht verarbeitet werden konnten, da diese defekt sind
        /// </summary>
        List<String> FailedFiles { get; }

        /// <summary>        
        /// Ready if it is initialized.
        /// </summary>
        bool Ready { get; }
        #endregion

        #region Events
        /// <summary>
        /// Informiert alle interessierten über die Änderungen in der aktuellen Dateiliste. 
        /// </summary>
        event EventHandler<GsdmlFileLoadedEventArgs> OnFilelistChanged;

        /// <summary>
        /// Informiert alle interrsierten wenn der GsdmlManager fertig ist.
        /// </summary>
        event EventHandler<EventArgs> OnLoaded;
        #endregion

        #region Functions
        /// <summary>
        ///  Results will be erased.
        /// </summary>
        void ClearResults();

        /// <summary>
        /// Main function to recognize new gsd devices, delete old devices and update new devices. Results are stored in lists.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileValidationAction"></param>
        /// <returns></returns>
        AddFilesResult AddFile(string file, Func<IGsdmlDevice, Velteza.Common.Base.Result> fileValidationAction = null);
        /// <summary>
        /// Main function to add gsd devices manually. Any gsd-constraint will be neglected.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileValidationAction"></param>
        /// <returns></returns>
        AddFilesResult LoadFileManually(string file, Func<IGsdmlDevice, Velteza.Common.Base.Result> fileValidationAction = null);
        /// <summary>
        /// Adds a directory of GSD(ML) files.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        AddFilesResult AddDirectory(string path);

        /// <summary>
        /// Returns the device with a given vendorId and deviceId
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        IGsdmlDevice GetDevice(string vendorId, string deviceId);
        /// <summary>
        /// Image lookup by vendor, device and order number.
        /// </summary>
        string GetImage(string vendorId, string deviceId, string orderNumber);
        /// <summary>
        /// Adds an image to the result depository
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="deviceId"></param>
        /// <param name="orderNumber"></param>
        /// <param name="filePath"></param>
        void AddImage(string vendorId, string deviceId, string orderNumber, string filePath);
        /// <summary>
        /// Returns all devices.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IGsdmlDevice> GetDevices();
        /// <summary>
        /// gibt das Deviceverwaltungsobjekt zu einer Bestellnummer zurück
        /// </summary>
        /// <param name="orderNumber"></param>
        /// <returns></returns>
        IGsdmlDevice GetGsdmlDevice(string orderNumber);

        /// <summary>
        /// Resolves the device by vendorId and deviceId, then delegates to its module lookup.
        /// </summary>
        IGsdmlModule GetModule(string vendorId, string deviceId, uint moduleIdentNumber, int submoduleIdentNumber , string orderNumber, string virtualSubmoduleItemId, string dapOrderNumber);

        IList<IGsdmlModule> GetModules(string vendorId, string deviceId, string orderNumber);

        IList<IGsdmlModule> GetAllModules(string orderNumber);

        ModuleConfigurationRecords GetModuleParameters(string vendorId, string deviceId, uint moduleIdentNumber, int submoduleIdentNumber,
            string orderNumber, VirtualSubmoduleItems virtualSubmoduleItems);

        ModuleConfigurationRecords GetModuleParameters(string vendorId, string deviceId, uint moduleIdentNumber, int submoduleIdentNumber, 
            string orderNumber, string virtualSubmoduleItemId);

        IoData GetModuleIOData(string vendorId, string deviceId, uint moduleIdentNumber,
            string sourceSubmoduleIdentNumber, string orderNumber, int subslotNumber, VirtualSubmoduleItems virtualSubmoduleItems);

        IoData GetModuleIOData(string vendorId, string deviceId, uint moduleIdentNumber, string submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId);

        /// <summary>
        /// Maps an order number to a device id.
        /// </summary>
        string GetDeviceId(string mlfb);

        /// <summary>
        /// Frees the parser of one device.
        /// </summary>
        void DisposeParser(string vendorId, string deviceId);

        ICollection<String> LoadedFiles { get; }
        /// <summary>
        /// Liefert einen Parser für den erweiterten Parameter. Wird erzeugt wenn er benötigt wird.
        /// </summary>
        Dorroro.IoModuleRanges.RangeParser RangeParser { get; }

        /// <summary>
        /// liefert die Fehlerinformation zu einem fehler eines Devices zurück
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="deviceId"></param>
        /// <param name="errorType"></param>
        /// <param name="api"></param>
        /// <returns></returns>
        ChannelError GetChannelError(string vendorId, string deviceId, int errorType, int api);

        /// <summary>
        /// liefert die erweiterte Fehlerinformation zu einem Fehler eines Devices zurück
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="deviceId"></param>
        /// <param name="errorType"></param>
        /// <param name="extErrorType"></param>
        /// <param name="api"></param>
        /// <returns></returns>
        ChannelError GetExtChannelError(string vendorId, string deviceId, int errorType, int extErrorType, int api);

        /// <summary>
        /// Returns the manufacturer diagnosis for a structure identifier.
        /// </summary>
        ManufacturerSpecificDiagnosis GetManufacturerSpecificDiagnosis(string vendorId, string deviceId, int structureIdentifier);

        #endregion
    }

    
}
