using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Dorroro.Gsdml.GsdmlParsers.Parsers;
using Dorroro.Gsdml.Interfaces;
using Dorroro.IoModuleRanges;
using Dorroro.Utilities;
using Dorroro.Utilities.SerializableCollections;
using Velteza.Common.Base;
using Velteza.Services.Interfaces;
using Velteza.Services.Xml;
using Velteza.Scanner.Domain.Utils;

namespace Dorroro.Gsdml
{
    /// <summary>
    /// Facade over the device, diagnosis, module, parameter and IO data parsers. All of them share
    /// one GsdmlParserData built from the same file and profile.
    /// </summary>
    public class GsdmlParser
    {
        #region Fields

        GsdmlParserData gsdmlData;

        GsdmlDeviceParser deviceParser;
        GsdmlDiagParser diagParser;
        GsdmlModuleParser moduleParser;
        GsdmlParameterParser parameterParser;
        GsdmlIoDataParser ioDataParser;

        readonly static XNamespace Xmlns = XNamespace.Get("http://www.profibus.com/GSDML/2003/11/DeviceProfile");
        readonly static XNamespace Xmlns2 = XNamespace.Get("http://www.w3.org/XML/1998/namespace");

        private IGsdmlDevice device;
        private RangeParser rangeParser;
        private ICachingManager cachingManager;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Creates no parsers. An instance built this way cannot answer any query, because every
        /// member delegates to a parser.
        /// </summary>
        public GsdmlParser()
        {
        }
        
        /// <summary>
        /// Parses the xml file to load all values of its modules and the device details.
        /// </summary>
        /// <param name="filename">Name of the xml file which should be parsed (".hdevdescr").</param> 
        /// <param name="rangeParser">RangeParser object which is used to access the parameter values, variable declarations, physicalBlocks, channelBlocks,
        /// conditionBlocks and the GlobalConstants.</param> 
        /// <param name="profile">ISO15745Profile object which defines the whole contains of the xml file "profile". It can be null to check autmoatically for the xml file correctness.</param>
        /// <param name="cachingManager">Optional parameter to get texts from the cache if it is enabled to increase the performance.</param>
        public GsdmlParser(string filename, RangeParser rangeParser, ISO15745Profile profile = null, ICachingManager cachingManager = null) : this()
        {
            // Stored first because Initialize hands these fields to every parser it creates.
            this.rangeParser = rangeParser;
            this.cachingManager = cachingManager;
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }
            
            // Without a given profile the file is deserialized as plain XML. If that fails, the
            // constructor throws.
            if (profile == null)
            {
            
                // Checks if the xml file is a valid one. Only valid ones will be passed further.
                var result = XmlService.Deserialize<ISO15745Profile>(filename);

                if (result.IsSuccess)
                { 
                    profile = result.Value;
                }
                else
                {
                    throw new InvalidOperationException("The file '" + filename + "' could not be deserialized. " + result.ErrorMessage);
                }
            }

            // The parsers are created only when a profile is available.
            if (profile != null)
            {
                Initialize(filename, profile);

                //Look up for the device details (only needed and so better for performance to determine only once the device details per dev).
                GetDevice();
            }
        }
        #endregion

        /// <summary>
        /// Initializes all parsers with the given values.
        /// </summary>
        /// <param name="filename">Name of the xml file which should be parsed (".hdevdescr").</param> 
        /// <param name="profile">ISO15745Profile object which defines the whole contains of the xml file "profile". It can be null to check autmoatically for the xml file correctness.</param>
        private void Initialize(string filename, ISO15745Profile profile)
        {
            // Order matters: deviceParser must exist before the Device getter runs on the last
            // line, since that getter calls it.
            this.gsdmlData = new GsdmlParserData(filename, profile , rangeParser,cachingManager);
            this.deviceParser = new GsdmlDeviceParser(gsdmlData, rangeParser);
            this.diagParser = new GsdmlDiagParser(gsdmlData, rangeParser);
            this.moduleParser = new GsdmlModuleParser(gsdmlData, rangeParser);
            this.parameterParser = new GsdmlParameterParser(gsdmlData, rangeParser);
            // Reading Device here parses the device and caches it. Later calls that need the
            // vendor and device IDs reuse that cached device.
            this.ioDataParser = new GsdmlIoDataParser(gsdmlData, Device, rangeParser);
        }

        #region Interface API

        /// <summary>
        /// Gets the device information
        /// </summary>
        /// <returns>GsdmlDevice object with the informations from the xml file.</returns>
        public IGsdmlDevice Device
        {
            // Parses on first access and then returns the cached device.
            get
            {
                if (device == null)
                {
                    device = GetDevice();
                }

                return device;
            }
        }

        /// <summary>
        /// Parses anew on every call without caching. Use Device for repeated access.
        /// </summary>
        public IGsdmlDevice GetDevice()
        {
            return deviceParser.GetDevice(this);
        }
        #endregion

        /// <summary>
        /// Gets the informations about a channel error type with the given error type.
        /// </summary>
        /// <param name="errorTypeString">ErrorType as string of the channel error.</param>
        /// <param name="apiString">The api as string where the channel diagnosis should appear.</param>
        /// <returns>ChannelError object with an error type according to the PNIO-specification (see DS_AddData_***.xsd) or null if no channel error found.</returns>
        public ChannelErrors.Domain.ChannelError GetChannelError(string errorTypeString, string apiString)
        {
            // Convert turns a null string into 0. Non-numeric text throws FormatException, and
            // values outside the target type throw OverflowException.
            ushort errorType = Convert.ToUInt16(errorTypeString);
            uint api = Convert.ToUInt32(apiString);
            return diagParser.GetChannelError(errorType, api);
        }

        /// <summary>
        /// Gets the informations about a extended channel error type with the given error type.
        /// </summary>
        /// <param name="errorTypeString">ErrorType as string of the channel error.</param>
        /// <param name="extErrorTypeString">ExtErrorType as string of the channel specific error.</param>
        /// <param name="apiString">The api as string where the channel diagnosis should appear.</param>
        /// <returns>ChannelError object with an error type according to the PNIO-specification (see DS_AddData_***.xsd) or null if no channel error found.</returns>
        public ChannelErrors.Domain.ChannelError GetExtChannelError(string errorTypeString, string extErrorTypeString, string apiString)
        {
            // The same conversion rules apply to all three strings.
            ushort errorType = Convert.ToUInt16(errorTypeString);
            ushort extErrorType = Convert.ToUInt16(extErrorTypeString);
            uint api = Convert.ToUInt32(apiString);
            return diagParser.GetExtChannelError(errorType, extErrorType, api);
        }

        /// <summary>
        /// Gets the informations about a manufacturer specific diagnosis type with the given error type.
        /// </summary>
        /// <param name="structureIdentifierString">StructureIdentifier as string of the manufacturer specific diagnosis.</param>
        /// <returns>ManSpecDiag object with an error type according to the PNIO-specification (see DS_AddData_***.xsd) or null if no channel error found.</returns>
        public ManufacturerSpecificDiagnosis GetManufacturerSpecificDiagnosis(string structureIdentifierString)
        {
            // Same conversion rules as GetChannelError: null gives 0, bad text or out-of-range
            // values throw.
            ushort structureIdentifier = Convert.ToUInt16(structureIdentifierString);
            return diagParser.GetManufacturerSpecificDiagnosis(structureIdentifier);
        }

        /// <summary>
        /// Erzeugt eine Liste aller unterlagerten Komponenten der Gerätestruktur für das Framework.
        /// </summary>
        /// <param name="orderNumber">Order number of the component.</param>
        /// <returns>List of all components of this device model.</returns>
        public IList<IGsdmlModule> GetModules(string orderNumber)
        {
            return moduleParser.GetModules(orderNumber);
        }

        /// <summary>
        /// Get all neccessary module informations.
        /// </summary>
        /// <param name="moduleIdentNumber">Module identification number of the module.</param>
        /// <param name="submoduleIdentNumber">Submodule identification number of the module.</param>
        /// <param name="selectedOrderNumber">Selected order number of the module.</param>
        /// <param name="virtualModuleItemId">Module identifaction number of the virtual module.</param>
        /// <param name="dapOrderNumber">Order number of the device access point.</param>
        /// <param name="graphicsList">List which contains the different graphcis especlly subslot images.</param>
        /// <returns>All informations about a module like all submodules and subslots.</returns>
        public IEnumerable<IGsdmlModule> GetModule(uint moduleIdentNumber, int submoduleIdentNumber,
            string selectedOrderNumber, string virtualModuleItemId, string dapOrderNumber, Dictionary<string, GraphicItem> graphicsList)
        {
            // Both ident numbers go through ExtraTreatment, keyed by the device's vendor and
            // device IDs. The submodule replacement receives the original module number, not the
            // replaced one.
            var module = ExtraTreatment.ReplaceModuleIdentNumber(Device.VendorIdUInt, Device.DeviceIdUInt, moduleIdentNumber);
            // Casting a negative int to uint wraps in the unchecked context: -1 becomes
            // 4294967295.
            var submodule = ExtraTreatment.ReplaceSubmoduleIdentNumber(Device.VendorIdUInt, Device.DeviceIdUInt, moduleIdentNumber, (uint)submoduleIdentNumber);
            return moduleParser.GetModule(module, submodule, selectedOrderNumber, virtualModuleItemId,dapOrderNumber);
        }

        public IEnumerable<IGsdmlModule> GetMultifieldbusGsdmlModules(string selectedOrderNumber, bool filterMfModules)
        {
            return moduleParser.GetMultifieldbusGsdmlModules(selectedOrderNumber, filterMfModules);
        }

        /// <summary>
        /// Erzeugt die Parameterdaten für das Framework.
        /// </summary>
        /// <returns>Configuration records with all records for the framework.</returns>
        public ModuleConfigurationRecords GetParameterRecords(uint moduleIdentNumber, int submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            // Same replacement as GetModule, so records are looked up with the same numbers as the
            // module itself.
            var module = ExtraTreatment.ReplaceModuleIdentNumber(Device.VendorIdUInt, Device.DeviceIdUInt, moduleIdentNumber);
            var submodule = ExtraTreatment.ReplaceSubmoduleIdentNumber(Device.VendorIdUInt, Device.DeviceIdUInt, moduleIdentNumber, (uint)submoduleIdentNumber);
            return parameterParser.GetParameterRecords(module, submodule, orderNumber,virtualSubmoduleItemId);
        }

        /// <summary>
        /// Get all input and output data of a module.
        /// </summary>
        /// <param name="moduleIdentNumber">Module ident number of the module.</param>
        /// <param name="submoduleIdentNumber">Submodule ident number of the module.</param>
        /// <param name="orderNumber">OrderNumber of the GSDML file.</param>
        /// <param name="virtualSubmoduleItemId">Item number if the submodule is a virtual submodule.</param>
        /// <returns>IO data of the module.</returns>
        public IoData GetModuleIoData(uint moduleIdentNumber, int submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            // Same replacement as GetModule, so IO data and parameter records refer to the same
            // module.
            var module = ExtraTreatment.ReplaceModuleIdentNumber(Device.VendorIdUInt, Device.DeviceIdUInt, moduleIdentNumber);
            var submodule = ExtraTreatment.ReplaceSubmoduleIdentNumber(Device.VendorIdUInt, Device.DeviceIdUInt, moduleIdentNumber, (uint)submoduleIdentNumber);



            return ioDataParser.GetModuleIoData(module, submodule, orderNumber, virtualSubmoduleItemId);
        }

        /// <summary>
        /// Determines the allowed values of an virtual submodule item.
        /// </summary>
        /// <param name="valueItemTarget">ItemId of the virtual submodule itemId.</param>
        /// <param name="allowedValuesText">Text id with allowed values of an module parameter.</param>
        /// <returns>A dictionary with ids of the value item and their help texts which are stored as texid in the xml file.</returns>
        public SerializableDictionary<string, string> GetModuleParameterAllowedValues(string valueItemTarget, string allowedValuesText)
        {
            return parameterParser.GetModuleParameterAllowedValues(valueItemTarget, allowedValuesText);
        }

    
        /// <summary>
        /// Identifies whether the file is GSDML or AddOnGSD file (the newer one) in order 
        /// lo load it properly.
        /// </summary>
        /// <param name="filePath">Path to an .gsdml or DORRORO_AddOnModules.xml file.</param>
        /// <returns>A <see cref="Result"/> with a <see cref="ISO15745Profile"/> when 
        /// successfull; otherwise the <see cref="Result"/> contains the failure messages.
        /// </returns>
        public static Result<ISO15745Profile> TryToGetGsdmlFile(string filePath)
        {
            // Tries the file as plain XML first.
            Result<ISO15745Profile> result = XmlService.Deserialize<ISO15745Profile>(filePath);

            // Only after that failure is the file read as an encrypted add-on file. The returned
            // result then carries only the messages of this second attempt.
            if (result.IsFailure)
            {
                // Decryption settings are fixed here. Add-on files written with other settings
                // also fail this second attempt.
                XmlOptions options = new XmlOptions() { IsEncrypted = true, Key = "DORRORO_AddOnModules" };
                result = XmlService.Deserialize<ISO15745Profile>(filePath, options);
            }

            return result;
        }
    }
}
