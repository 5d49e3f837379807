using System;
using System.Collections.Generic;
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.GsdmlParsers;
using Dorroro.Utilities.SerializableCollections;
using Velteza.Services.Interfaces;

namespace Dorroro.Gsdml.Interfaces
{
    /// <summary>
    /// One loaded device description and its lookups.
    /// </summary>
    public interface IGsdmlDevice
    {
        string VendorId { get; set; }
        string DeviceId { get; set; }
        /// <summary>
        /// Numeric forms of VendorId and DeviceId, kept separately from the strings.
        /// </summary>
        uint VendorIdUInt { get; set; }
        uint DeviceIdUInt { get; set; }
        string InfoText { get; }
        string InfoTextId { get; set; }
        string MainFamily { get; set; }
        string ProductFamily { get; set; }
        string VendorName { get; set; }
        string FileName { get; set; }
        DateTime FileDate  { get; set; }
        string DeviceImage  { get; set; }
        string DeviceName { get; }
        Dictionary<string, GraphicItem> GraphicsList { get; set; }
        List<string> OrderNumbers { get; set; }
        /// <summary>
        /// Lässt die IGsdmlDevice Instanz erkennnen welchen Ursprung sie hat: AddOnGsd oder normale Gsdml
        /// </summary>
        bool IsAddOn { get; set; }
        GsdmlParser Parser { get; set; }
        /// <summary>
        /// Gibt den IO-Parser wieder frei.
        /// </summary>
        void DisposeParser();
        void UpdateData();
        IGsdmlModule GetModule(uint moduleIdentNumber, int submoduleIdentNumber, string orderNumber, string virtualModuleItemId, string dapOrderNumber);
        ModuleConfigurationRecords GetConfigurationRecords(uint moduleIdentNumber, int submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId);
        IoData GetModuleIOData(uint moduleIdentNumber, int submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId);
        /// <summary>
        /// The error codes are int here but are narrowed to ushort and uint by
        /// ChannelErrorParameters. A null result means no classifier matched.
        /// </summary>
        ChannelError GetChannelError(int errorType, int api);
        ChannelError GetExtChannelError(int errorType, int extErrorType, int api);
        ManufacturerSpecificDiagnosis GetManufacturerSpecificDiagnosis(int structureIdentifier);
        IList<IGsdmlModule> GetAllModules(string orderNumber);
        List<IGsdmlModule> GetModules(string moduleIdentNumber);
        List<UseableSubmoduleItem> GetSubmodules(IGsdmlModule module);
        List<SubmoduleGsdml> GetAllSubmodules(IGsdmlModule module);
        /// <summary>
        /// Liefert die AllowedValues-Collection zu einem ModuleParameterRecordDataItem zurück.
        /// </summary>
        /// <param name="valueItemTarget">Gibt ein mögliches von einem im Array der Steckplätze adressiertbares ModuleParameterRecordDataItems an.</param>
        /// <param name="allowedValuesText">Sucht einen SiekMaster ModuleParmeterRecordDataItem absolut nach dem Namen der ModuleParameterRecordDataItem.</param>
        /// <returns>Gibt eine SerializableDictionary zurück die als Key den Wert für einen bestimmten Parameter enthält und als Value den zugehörigen zur Anzeige benötigten Text.</returns>
        SerializableDictionary<String, String> GetModuleParameterAllowedValues(string valueItemTarget, string allowedValuesText);
        /// <summary>
        /// Liefert die AdonInformationen zu einem MultiFieldbusSharedDevice zurück. So kann die mit diesem Gerät genutzten Module mit ethernetIP in mbGeräten oder profudeviceIO genutzt werden.
        /// </summary>
        MultiFieldbus MfDeviceAdonData { get; set; }
    }
}
