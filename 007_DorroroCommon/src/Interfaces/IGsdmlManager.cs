using Velteza.Common.Base;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Gsdml.Parsing.Domain;
using System;
using System.Collections.Generic;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// The GsdmlManager responsible to read GSDML xml files and convert them to device and module classes.
    /// </summary>
    public interface IGsdmlManager
    {
        #region Public Events

        /// <summary>
        /// Occurs when the loaded file list changes.
        /// </summary>
        event EventHandler<GsdmlFileLoadedEventArgs> OnFileListChanged;

        /// <summary>
        /// Raised when the manager is done loading files.
        /// </summary>
        event EventHandler<EventArgs> OnLoaded;

        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates whether the manager is loaded and ready to use.
        /// </summary>
        bool Ready { get; }

        /// <summary>
        /// Gets the list of all devices managed by this manager instance.
        /// </summary>
        IList<IGsdmlDevice> Devices { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a the given file to the managed device file list.
        /// </summary>
        /// <param name="file">Path of the file to add to the collection.</param>
        /// <param name="fileValidationAction">The custom action is validating the file.</param>
        /// <returns>The result object.</returns>
        IGsdmlFileResult AddFile(string file, Func<IGsdmlProfile, Result> fileValidationAction = null);

        /// <summary>
        /// Adds a the given file to the managed device with a manual open.
        /// </summary>
        /// <param name="file">Path and name of the file to add to the collection.</param>
        /// <param name="fileValidationAction">The custom action is validating the file.</param>
        /// <returns>The result object.</returns>
        IGsdmlFileResult LoadFileManually(string file, Func<IGsdmlProfile, Result> fileValidationAction = null);

        /// <summary>
        /// Adds all valid files in the given directory to the managed device file list.
        /// </summary>
        /// <param name="path">The directory to add the files from.</param>
        /// <returns>The result object.</returns>
        IGsdmlFileResult AddDirectory(string path);

        /// <summary>
        /// Gets the GSDML device from a given path by vendor and id.
        /// </summary>
        /// <param name="vendorId">The device vendor id.</param>
        /// <param name="deviceId">The device id.</param>
        /// <returns>The GSDML file device, if found.</returns>
        IGsdmlDevice GetDevice(ushort vendorId, ushort deviceId);

        /// <summary>
        /// Gets a list of all GSDML device from a given path by vendor and id.
        /// </summary>
        /// <returns>The result object.</returns>
        IList<IGsdmlDevice> GetDevices();

        /// <summary>
        /// Gets the GSDML module for the given device.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="moduleIdentNumber">The module ident number.</param>
        /// <param name="submoduleIdentNumber">The submodule ident number.</param>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <param name="virtualSubmoduleItemId">The virtual sub module item id. May be null for no virtual module.</param>
        /// <param name="dapOrderNumber">The DAP order number, e.g. in IPI-mode.</param>
        /// <returns>The GSDML module.</returns>
        IGsdmlModule GetModule(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId, string dapOrderNumber);

        /// <summary>
        /// Gets the GSDML module for the given device, regardless of the submodule ident number.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <returns>The GSDML module.</returns>
        IList<IGsdmlModule> GetModules(ushort vendorId, ushort deviceId, string orderNumber);

        /// <summary>
        /// Gets the GSDML module for the given device, regardless of the submodule ident number and order number.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="moduleIdentNumber">The module ident number.</param>
        /// <returns>The GSDML module.</returns>
        IList<IGsdmlModule> GetModules(ushort vendorId, ushort deviceId, uint moduleIdentNumber);

        /// <summary>
        /// Gets a list of modules that is usable with the given dap module.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="dapModuleIdentNumber">The module ident number of the dap.</param>
        /// <returns>The Gsdml module list.</returns>
        IList<IGsdmlModule> GetUseableModulesFromDap(ushort vendorId, ushort deviceId, uint dapModuleIdentNumber);

        /// <summary>
        /// Gets all modules for the given order number.
        /// </summary>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <returns>The GSDML module.</returns>
        IList<IGsdmlModule> GetAllModules(string orderNumber);

        /// <summary>
        /// Gets the GSDML modules for the given device, managed by an alien device system.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="dapOrderNumber">The order number of the DAP.</param>
        /// <param name="filterMfModules">The indicator, if the module list is filtered by module groups.</param>
        /// <returns>The GSDML module list.</returns>
        IList<IGsdmlModule> GetMultifieldbusModules(ushort vendorId, ushort deviceId, string dapOrderNumber, bool filterMfModules);

        /// <summary>
        /// Gets the GSDML device for the given order number.
        /// </summary>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <returns>The GSDML device for the given order number.</returns>
        IGsdmlDevice GetGsdmlDevice(string orderNumber);

        /// <summary>
        /// Gets the module configuration records.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="moduleIdentNumber">The module ident number.</param>
        /// <param name="submoduleIdentNumber">The submodule ident number.</param>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <param name="virtualSubmoduleItems">The virtual submodule items. May be null for no virtual module.</param>
        /// <returns>The module configuration records.</returns>
        IGsdmlModuleConfigurationRecords GetModuleParameters(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, IGsdmlVirtualSubmoduleItems virtualSubmoduleItems);

        /// <summary>
        /// Gets the module configuration records.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="moduleIdentNumber">The module ident number.</param>
        /// <param name="submoduleIdentNumber">The submodule ident number.</param>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <param name="virtualSubmoduleItemId">The virtual submodule item id. May be null for no virtual module.</param>
        /// <returns>The module configuration records.</returns>
        IGsdmlModuleConfigurationRecords GetModuleParameters(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId);

        /// <summary>
        /// Gets the IO data of a module, wich is part of a virtual submodule.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="moduleIdentNumber">The module ident number of the virtual module.</param>
        /// <param name="sourceSubmoduleIdentNumber">The submodule ident number of the virtual module.</param>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <param name="subslotNumber">The subslot number of the module.</param>
        /// <param name="virtualSubmoduleItems">The virtual submodule items. Must not be null.</param>
        /// <returns>The module IO data records.</returns>
        IGsdmlIoData GetModuleIOData(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint sourceSubmoduleIdentNumber, string orderNumber, int subslotNumber, IGsdmlVirtualSubmoduleItems virtualSubmoduleItems);

        /// <summary>
        /// Gets the IO data of a module, wich is part of a virtual submodule.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="moduleIdentNumber">The module ident number of the virtual module.</param>
        /// <param name="submoduleIdentNumber">The submodule ident number of the virtual module.</param>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <param name="virtualSubmoduleItemId">The virtual submodule item id. Must not be null.</param>
        /// <returns>The module IO data records.</returns>
        IGsdmlIoData GetModuleIOData(ushort vendorId, ushort deviceId, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId);

        /// <summary>
        /// Gets the channel error of the given device and the channel error type and api.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="errorType">The error type of the device.</param>
        /// <param name="api">The api of the device.</param>
        /// <returns>The channel error.</returns>
        IGsdmlChannelError GetChannelError(ushort vendorId, ushort deviceId, ushort errorType, uint api);

        /// <summary>
        /// Gets the extended channel error of the given device and channel error type, extended error type and api.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="errorType">The error type of the device.</param>
        /// <param name="extErrorType">The extended error of the device.</param>
        /// <param name="api">The api of the device.</param>
        /// <returns>The channel error.</returns>
        IGsdmlChannelError GetExtChannelError(ushort vendorId, ushort deviceId, ushort errorType, ushort extErrorType, uint api);

        /// <summary>
        /// Gets the manufacturer specific diagnosis of the given device and structue identifier.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="structureIdentifier">The structure identifier of the diagnosis.</param>
        /// <returns>The manufacturer specific diagnosis.</returns>
        IGsdmlManufacturerSpecificDiagnosis GetManufacturerSpecificDiagnosis(ushort vendorId, ushort deviceId, ushort structureIdentifier);

        /// <summary>
        /// Defines the default GSDML file profile to use for devices with the same profile. First profile per device profile will be used as default if not set.
        /// </summary>
        /// <param name="filePath">The file path of the file which contains the profile.</param>
        void SetDefaultProfile(string filePath);

        /// <summary>
        /// Gets the image file path for the given order number.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="orderNumber">The order number of the device.</param>
        /// <returns>The file path to the image file.</returns>
        string GetImage(ushort vendorId, ushort deviceId, string orderNumber);

        /// <summary>
        /// Adds an image to a given GSD and order number.
        /// </summary>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <param name="orderNumber">The order number of the device and image.</param>
        /// <param name="filePath">The image file path.</param>
        void AddImage(ushort vendorId, ushort deviceId, string orderNumber, string filePath);

        #endregion
    }
}
