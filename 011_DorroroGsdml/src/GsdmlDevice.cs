/*
 * Wraps one parsed GSDML device description: identity and file properties are set by the caller,
 * while module, submodule, diagnosis and parameter lookups are answered either by a GsdmlParser
 * built on demand from FileName or directly from the parser data passed to the constructor. That
 * data supplies the profile, categories and language dictionary. Several Parser-backed methods
 * reject an empty FileName first, and GetModule and GetAllModules turn some lookup exceptions into
 * null results. InfoText is resolved from the dictionary on each read, and UpdateData raises
 * PropertyChanged so listeners read it again. Equality compares public properties by reflection,
 * skipping Parser.
 */
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Dorroro.IoModuleRanges;
using Dorroro.Utilities.SerializableCollections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Velteza.Services.Interfaces;
using Dorroro.Gsdml.ChannelErrors.Domain;
using System.Collections;
using Dorroro.Gsdml.Interfaces;

namespace Dorroro.Gsdml
{
    public class GsdmlDevice : IGsdmlDevice, IEquatable<GsdmlDevice>, INotifyPropertyChanged
    {

        /// <summary>
        /// Backing field for Parser; null means the next read of Parser builds a new parser.
        /// </summary>
        private GsdmlParser parser;
        public GsdmlParser Parser { 
            get
            {
                if (parser == null)
                {
                    // Built from the current FileName and the stored rangeParser with no profile
                    // and no caching manager, so after DisposeParser or a null constructor
                    // argument the parser is recreated from FileName.
                    parser = new GsdmlParser(FileName, rangeParser, (ISO15745Profile)null, (ICachingManager)null);
                }
                return parser;
            }
            set
            {
                parser = value;
            }
        }
        
        public string VendorId { get; set; }
        public string DeviceId { get; set; }
        public uint VendorIdUInt { get; set; }
        public uint DeviceIdUInt { get; set; }
        public bool IsAddOn { get; set; }
        /// <summary>
        /// Looked up in the language dictionary on every read rather than stored, so the text
        /// follows whatever language the dictionary currently holds; it depends on InfoTextId
        /// having been set.
        /// </summary>
        public string InfoText { get => data.LanguageDictionary.GetLanguageString(InfoTextId) ; }
        public string MainFamily { get; set; }
        public string ProductFamily { get; set; }
        public string VendorName { get; set; }
        public string FileName { get; set; }        
        public DateTime FileDate { get; set; }
        public string DeviceImage { get; set; }
        public string DeviceName { get; internal set; }

        public Dictionary<string, GraphicItem> GraphicsList { get { return graphicsList; } set { graphicsList = value; } }
        private Dictionary<string, GraphicItem> graphicsList = new Dictionary<string, GraphicItem>();

        private List<string> orderNumbers = new List<string>();
        /// <summary>
        /// GetModules, GetSubmodules, GetAllSubmodules and InfoText read the profile, categories
        /// and language dictionary from this object rather than going through Parser.
        /// </summary>
        private IGsdmlParserData data;
        /// <summary>
        /// Kept so that a lazily created parser gets the same range parser as the one passed in.
        /// </summary>
        private RangeParser rangeParser;

        public GsdmlDevice(IGsdmlParserData data, GsdmlParser parser, RangeParser rangeParser)
        {
            this.data = data;
            this.rangeParser = rangeParser;
            // Assigned through the property; a null parser is allowed and is replaced on first use
            // by the getter.
            Parser = parser;
            MfDeviceAdonData = new MultiFieldbus();
        }

        public List<string> OrderNumbers
        {
            get { return orderNumbers; }
            set { orderNumbers = value; }
        }

        /// <summary>
        /// This InfoTextId value will become unusable as soon as another GSD file is parsed.
        /// Use Device.InfoText instead.
        /// </summary>
        public string InfoTextId { get; set; }
        public IGsdmlModule GetModule(uint moduleIdentNumber, Int32 submoduleIdentNumber, string orderNumber, string virtualModuleItemId, string dapOrderNumber)
        {
            // An empty FileName is rejected before Parser is touched, since the lazy getter would
            // otherwise build a parser from it.
            if (FileName.Length == 0)
            {
                throw new ArgumentException("GSDML file name was not set.");
            }

            IGsdmlModule module = null;
            // Only ArgumentNullException, InvalidOperationException and NullReferenceException
            // from the lookup become a null result; any other exception still reaches the caller.
            try
            {
                // The parser may return several matches; only the first is kept, and an empty
                // result gives null. GraphicsList is handed to the parser along with the keys.
                module = Parser.GetModule(moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualModuleItemId, dapOrderNumber, this.GraphicsList ).FirstOrDefault();
            }
            catch (ArgumentNullException)
            {
                module = null;
            }
            catch (InvalidOperationException)
            {
                module = null;
            }
            catch (NullReferenceException)
            {
                module = null;
            }
            
            return module;
        }

        public ChannelError GetChannelError(int errorType, int api)
        {
            if (FileName.Length == 0)
            {
                throw new ArgumentException("GSDML file name was not set.");
            }
            // The numbers are passed to the parser as decimal text, so errorType 26 and api 0
            // become "26" and "0".
            return Parser.GetChannelError(errorType.ToString(), api.ToString());
        }

        public ChannelError GetExtChannelError(int errorType, int extErrorType, int api)
        {
            if (FileName.Length == 0)
            {
                throw new ArgumentException("GSDML file name was not set.");
            }
            // Same decimal-text conversion as GetChannelError, with the extended error type as a
            // second key.
            return Parser.GetExtChannelError(errorType.ToString(), extErrorType.ToString(), api.ToString());
        }

        public ManufacturerSpecificDiagnosis GetManufacturerSpecificDiagnosis(int structureIdentifier)
        {
            if (FileName.Length == 0)
            {
                throw new ArgumentException("GSDML file name was not set.");
            }
            return Parser.GetManufacturerSpecificDiagnosis(structureIdentifier.ToString());
        }

        public ModuleConfigurationRecords GetConfigurationRecords(uint moduleIdentNumber, Int32 submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            // Unlike the diagnosis lookups, this method and GetModuleIOData do not check FileName
            // before using Parser.
            ModuleConfigurationRecords records = Parser.GetParameterRecords(moduleIdentNumber , submoduleIdentNumber , orderNumber, virtualSubmoduleItemId);
            if (records != null)
                records.ModuleIdentNumber = moduleIdentNumber.ConvertToHexString(8);
            return records;
        }

        public IoData GetModuleIOData(uint moduleIdentNumber, Int32  submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            return Parser.GetModuleIoData(moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualSubmoduleItemId);
        }

        public IList<IGsdmlModule> GetAllModules(string orderNumber)
        {
            IList<IGsdmlModule> modules = null;

            try
            {
                // Exceptions are handled as in GetModule: the three caught types give null rather
                // than an empty list.
                modules = Parser.GetModules(orderNumber);
            }
            catch (ArgumentNullException)
            {
                modules = null;
            }
            catch (InvalidOperationException)
            {
                modules = null;
            }
            catch (NullReferenceException)
            {
                modules = null;
            }

            return modules;
        }

        /// <summary>
        /// Reads the profile in data directly instead of going through Parser, and builds one
        /// GsdmlModule for each module item that the device access point with this ident number
        /// lists as useable.
        /// </summary>
        public List<IGsdmlModule> GetModules(string moduleIdentNumber)
        {
            // find DAP Element
            DeviceAccessPointItemT dap = data.Profile.GetDeviceAccessPointItemT().FirstOrDefault(x => x.ModuleIdentNumber == moduleIdentNumber);

            // get all module elements that are useable with this dap
            IEnumerable<ModuleItemT> allModules = data.Profile.GetModuleItemT().Where(x => dap.UseableModules.Select(y => y.ModuleItemTarget).Contains(x.ID));

            // make GsdmlModules from all this
            List<IGsdmlModule> items = new List<IGsdmlModule>();
            // The Where query above is lazy, so the DAP's useable-module targets are checked here,
            // per module item, as the loop enumerates it.
            foreach (ModuleItemT allModule in allModules)
            {
                GsdmlModule item = new GsdmlModule();

                ModuleInfoT moduleInfo = allModule.ModuleInfo;
                // Texts are resolved in the dictionary's current language at this point; only the
                // name's text id is stored next to them.
                item.InfoText = data.LanguageDictionary.GetLanguageString(moduleInfo.InfoText.TextId);
                item.Name = data.LanguageDictionary.GetLanguageString(moduleInfo.Name.TextId);
                item.NameId = allModule.ModuleInfo.Name.TextId;
                item.Id = allModule.ID;
                item.OrderNumber = moduleInfo.GetOrderNumber();
                item.SoftwareRelease = moduleInfo.GetSoftwareRelease();
                item.IsGSDMLAvailable = true;

                //Category needs to be found in different places
                item.CategoryId = data.Categories.GetCategory(moduleInfo.CategoryRef);
                // Category and sub-category references are mapped through data.Categories, and the
                // resulting ids are then resolved to display names.
                item.SubCategoryId = data.Categories.GetCategory(moduleInfo.SubCategory1Ref);
                item.CategoryName = data.LanguageDictionary.GetLanguageString(item.CategoryId);
                item.SubCategoryName = data.LanguageDictionary.GetLanguageString(item.SubCategoryId);
                item.ModuleIdentNumber = allModule.ModuleIdentNumber;


                item.AllowedInSlots = dap.GetAllowedSlots(allModule.ID);

                item.FixedInSlots = dap.GetFixedInSlots(allModule.ID);
                // Fixed slots are merged into the allowed set, so a slot the module is fixed in
                // also counts as allowed; allowed {2,3} and fixed {1} give allowed {1,2,3}.
                item.AllowedInSlots.UnionWith(item.FixedInSlots);

                // These length limits come from the DAP, so every module returned by one call gets
                // the same values.
                item.ApplicationLengthIncludesIOxS = dap.GetApplicationLengthIncludesIOxS();
                item.MaxApplicationInputLength = dap.GetMaxApplicationInputLength();
                item.MaxApplicationOutputLength = dap.GetMaxApplicationOutputLength();
                item.PhysicalSubSlots = allModule.GetPhysicalSubSlots();


                foreach (BuiltInSubmoduleItemT virtualSubmoduleItem in allModule.GetVirtualSubmoduleList())
                {
                    VirtualSubmoduleItem vSubModule = new VirtualSubmoduleItem()
                    {
                        Id = virtualSubmoduleItem.ID,
                        ModuleName = data.LanguageDictionary.GetLanguageString(virtualSubmoduleItem.ModuleInfo.Name.TextId),
                        SubmoduleIdentNumber = virtualSubmoduleItem.SubmoduleIdentNumber
                    };

                    // Virtual submodules are grouped by resolved display name: the first one with
                    // a given name creates the group with its own Id and ident number, and later
                    // ones with that name join it.
                    var existingItem = item.VirtualSubmoduleItems.FirstOrDefault(p => p.ModuleName == vSubModule.ModuleName);
                    if (existingItem == null)
                    {
                        existingItem = new VirtualSubmoduleItems(vSubModule.Id, item.OrderNumber, vSubModule.ModuleName, vSubModule.SubmoduleIdentNumber);
                        item.VirtualSubmoduleItems.Add(existingItem);
                    }
                    existingItem.Items.Add(vSubModule);
                    // Overwritten on each pass, so the module ends up with the API of its last
                    // virtual submodule; with none, Api is not set here.
                    item.Api = virtualSubmoduleItem.API;
                }

                items.Add(item);
            }

            return items;
        }


        /// <summary>
        /// Resolves each useable-submodule reference of the module against the profile's submodule
        /// list by ID and returns each match with its subslot rules and reference target;
        /// references with no matching submodule are skipped.
        /// </summary>
        public List<UseableSubmoduleItem> GetSubmodules(IGsdmlModule module)
        {
            var useableSubmodules = new List<UseableSubmoduleItem>();

            // The module is found by its Id in the profile held in data.
            var moduleItem = data.Profile.GetModuleItemT().Where(m => m.ID == module.Id).FirstOrDefault();
            var useableSubmoduleItemRefs = moduleItem.GetUseableSubmodules();

            var allSubmodules = data.Profile.GetSubmodulesT();

            foreach (var useableSubmoduleItemRef in useableSubmoduleItemRefs)
            {
                var submodule = allSubmodules.FirstOrDefault(p => p.ID.Equals(useableSubmoduleItemRef.SubmoduleItemTarget));
                if (submodule != null)
                {
                    SubmoduleGsdml submoduleGsdml = new SubmoduleGsdml()
                    {
                        SubmoduleIdentNumber = submodule.SubmoduleIdentNumber,
                        Name = data.LanguageDictionary.GetLanguageString(submodule.ModuleInfo.Name.TextId),
                        Id = submodule.ID,
                        AllowedInSubSlots = useableSubmoduleItemRef.GetAllowedSubSlots(),
                        FixedInSubslots = useableSubmoduleItemRef.GetFixedInSubSlots()

                    };

                    UseableSubmoduleItem item = new UseableSubmoduleItem()
                    {
                        Submodule = submoduleGsdml,
                        SubmoduleItemTarget = useableSubmoduleItemRef.SubmoduleItemTarget
                    };
                    useableSubmodules.Add(item);
                }
            }
            return useableSubmodules;
        }
        /// <summary>
        /// Same lookup as GetSubmodules, but returns bare SubmoduleGsdml entries and appends the
        /// module's virtual submodules after the useable ones.
        /// </summary>
        public List<SubmoduleGsdml> GetAllSubmodules(IGsdmlModule module)
        {
            var usedSubmodules = new List<SubmoduleGsdml>();

            var moduleItem = data.Profile.GetModuleItemT().Where(m => m.ID == module.Id).FirstOrDefault();
            var useableSubmoduleItems = moduleItem.GetUseableSubmodules();


            var allSubmodules = data.Profile.GetSubmodulesT();
            foreach (var useableSubmoduleItemRef in useableSubmoduleItems)
            {
                var submodule = allSubmodules.FirstOrDefault(p => p.ID.Equals(useableSubmoduleItemRef.SubmoduleItemTarget));
                if (submodule != null)
                {
                    var submoduleGsdml = new SubmoduleGsdml
                    {
                        SubmoduleIdentNumber = submodule.SubmoduleIdentNumber,
                        Name = data.LanguageDictionary.GetLanguageString(submodule.ModuleInfo.Name.TextId),
                        Id = submodule.ID,
                        AllowedInSubSlots = useableSubmoduleItemRef.GetAllowedSubSlots(),
                        FixedInSubslots = useableSubmoduleItemRef.GetFixedInSubSlots()

                    };
                    usedSubmodules.Add(submoduleGsdml);
                }
            }
            if (moduleItem?.VirtualSubmoduleList != null && moduleItem.VirtualSubmoduleList.Any())
            {
                foreach (var virtualSubmoduleItem in moduleItem.VirtualSubmoduleList)
                {
                    // Virtual submodules get no allowed or fixed subslot data here.
                    var submoduleGsdml = new SubmoduleGsdml
                    {
                        SubmoduleIdentNumber = virtualSubmoduleItem.SubmoduleIdentNumber,
                        Name = data.LanguageDictionary.GetLanguageString(virtualSubmoduleItem.ModuleInfo.Name.TextId),
                        Id = virtualSubmoduleItem.ID, 
                    };
                    usedSubmodules.Add(submoduleGsdml);
                }
            }
            return usedSubmodules;
        }


        public SerializableDictionary<string, string> GetModuleParameterAllowedValues( string valueItemTarget , string allowedValuesText)
        {
            // Delegates straight to Parser with no FileName check.
            return Parser.GetModuleParameterAllowedValues(valueItemTarget, allowedValuesText);
        }

        public MultiFieldbus MfDeviceAdonData { get; set ; }
        /// <summary>
        /// Drops the parser; the next Parser access creates a fresh one from FileName.
        /// </summary>
        public void DisposeParser()
        {
            Parser = null;
        }
        #region override members
        /// <summary>
        /// Are we equal to another GsdmlDevice
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(GsdmlDevice other)
        {
            // Every public instance property except Parser is compared, including the computed
            // InfoText, GraphicsList, OrderNumbers and MfDeviceAdonData.
            return GsdmlDevice.PublicInstancePropertiesEqual(this, other, nameof(Parser));
        }
        public override bool Equals(object obj)
        {
            // A null argument goes to object.Equals, which yields false for a non-null instance.
            if (obj == null)
                return base.Equals(obj);
            if (!(obj is GsdmlDevice))
                return false;
            else
                return Equals(obj as GsdmlDevice);
        }
        public override int GetHashCode()
        {
            // Combines four of the properties that Equals also compares, so devices that are equal
            // under Equals produce the same hash.
            return DeviceId.GetHashCode() ^ FileDate.GetHashCode() ^ FileName.GetHashCode() ^ InfoText.GetHashCode();
        }
        private static bool PublicInstancePropertiesEqual<T>(T self, T to, params string[] ignore) where T : class
        {
            if (self != null && to != null)
            {
                Type type = typeof(T);
                List<string> ignoreList = new List<string>(ignore);
                foreach (System.Reflection.PropertyInfo pi in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    if (!ignoreList.Contains(pi.Name))
                    {
                        object selfValue = type.GetProperty(pi.Name).GetValue(self, null);
                        object toValue = type.GetProperty(pi.Name).GetValue(to, null);

                        // This is a reference comparison on object, so boxed values such as two
                        // VendorIdUInt values of 5 always differ here and go on to the Equals
                        // check below, which finds them equal.
                        if (selfValue != toValue)
                        {
                            // Both null counts as equal through the reference check above; null on
                            // one side only is unequal. Lists and dictionaries are compared item by
                            // item in enumeration order.
                            if (selfValue==null || (selfValue.Equals(toValue)==false && !Dorroro.Utilities.Extensions.CollectionExtensions.CollectionsEqual(selfValue, toValue)))
                            {                               
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            // Reached when either side is null: true only if both are null.
            return self == to;
        }
        #endregion 

        #region notifications
        /// <summary>
        /// called when the app changes language, we notify that the language dependent text has to be updated
        /// </summary>
        public void UpdateData()
        {
            // InfoText has no setter and is recomputed on read, so this notification is how
            // listeners learn that its text changed.
            NotifyPropertyChanged("InfoText");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string info)
        {
            // Nothing is raised when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }


        #endregion // notifications


    }
}
