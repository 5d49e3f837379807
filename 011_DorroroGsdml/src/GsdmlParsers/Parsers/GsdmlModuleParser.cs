/*
 * Turns the profile, category, language and graphics data held in Data into GsdmlModule objects
 * with their submodules, subslots and grouped virtual submodules. GetModules and GetModule read
 * module items and device access point (DAP) entries. GetModules lists the module items for an
 * order number and then appends the DAP entries as interface modules. GetModule tries a DAP match
 * first and reads a module item only when no DAP matches. The private and public helpers fill the
 * nested lists, and the two virtual-submodule methods share one grouping scheme keyed by the
 * resolved display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Gsdml.DeviceProfiles;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Dorroro.Gsdml.Interfaces;
using Dorroro.IoModuleRanges;

namespace Dorroro.Gsdml.GsdmlParsers.Parsers
{
    /// <summary>
    /// Keeps no state of its own. Every method reads through Data, which the constructor hands to
    /// the base class, so results depend on what that data holds at call time.
    /// </summary>
    public class GsdmlModuleParser : GsdmlParserBase
    {
        /// <summary>
        /// Both dependencies go straight to the base class, and nothing else is set here.
        /// </summary>
        public GsdmlModuleParser(IGsdmlParserData data, RangeParser rangeParser) : base(data, rangeParser) { }

        /// <summary>
        /// The result holds the module items first, in the order the profile returns them, followed
        /// by the DAP modules for the same order number. An item that is null or has no ModuleInfo
        /// is skipped without notice, so the count can be lower than the source count.
        /// </summary>
        public IList<IGsdmlModule> GetModules(string orderNumber)
        {
            var modules = new List<IGsdmlModule>();

            var moduleItems = Data.Profile.GetModuleItems(orderNumber);
            foreach (var moduleItem in moduleItems)
            {
                if (moduleItem == null)
                    continue;

                var moduleInfo = moduleItem.ModuleInfo;
                if (moduleInfo == null)
                    continue;
                var gsdmlModule = new GsdmlModule();
                // Virtual submodule groups are collected from every module item that matches the
                // parsed ident number, not just this one. Two items that share an ident number
                // therefore get the same groups.
                gsdmlModule.VirtualSubmoduleItems = GetVirtualSubmoduleItems(moduleItem.ModuleIdentNumber.ParseModuleIdentNumber());

                gsdmlModule.CategoryId = Data.Categories.GetCategory(moduleInfo.CategoryRef);
                gsdmlModule.SubCategoryId = Data.Categories.GetCategory(moduleInfo.SubCategory1Ref);

                var infoTextId = moduleInfo.InfoText.TextId;
                gsdmlModule.InfoText = Data.LanguageDictionary.GetLanguageString(infoTextId);
                var nameId = moduleInfo.Name.TextId;
                // The ident number is copied as the profile string here, whereas GetModule and
                // GetModuleFromDap write the hex form of a uint. The text format can therefore
                // differ depending on which method built the module.
                gsdmlModule.ModuleIdentNumber = moduleItem.ModuleIdentNumber;
                gsdmlModule.Name = Data.LanguageDictionary.GetLanguageString(nameId);
                gsdmlModule.NameId = moduleInfo.Name.TextId;
                gsdmlModule.OrderNumber = moduleInfo.GetOrderNumber();
                // Uses the usable submodules of this item, or its virtual submodules when it has
                // no usable ones.
                var submodules = ParseSubmoduleValue(moduleItem);
                gsdmlModule.Submodules.AddRange(submodules);
                // Every subslot produced here carries the same useable-submodule entries, each in
                // its own list.
                var submodulesList = ParseSubslots(moduleItem);
                gsdmlModule.Subslots.AddRange(submodulesList);
                gsdmlModule.Id = moduleItem.ID;
                modules.Add(gsdmlModule);
            }
            // DAP modules are appended last and have IsInterfaceModule set. Through this path they
            // carry no submodules, subslots or virtual submodule groups.
            var interfaceModules = this.GetModulesFromDap(orderNumber);
            modules.AddRange(interfaceModules);
            return modules;
        }

        /// <summary>
        /// Builds one header-only interface module per DAP entry for the order number. It sets the
        /// name, info text, categories, software release, id and image, but no submodules or
        /// subslots.
        /// </summary>
        public IList<IGsdmlModule> GetModulesFromDap(string orderNumber)
        {
            var modules = new List<IGsdmlModule>();
            var daps = Data.Profile.GetDeviceAccessPointEntries(orderNumber);
            // An empty query returns the empty list at once; the loop would produce the same empty
            // result.
            if (!daps.Any())
            {
                return modules;
            }

            foreach (var dap in daps)
            {
                var moduleInfo = dap.ModuleInfo;
                var gsdmlModule = new GsdmlModule();
                modules.Add(gsdmlModule);

                gsdmlModule.InfoText = Data.LanguageDictionary.GetLanguageString(moduleInfo.InfoText.TextId);
                gsdmlModule.ModuleIdentNumber = dap.ModuleIdentNumber;
                gsdmlModule.Name = Data.LanguageDictionary.GetLanguageString(moduleInfo.Name.TextId);
                gsdmlModule.NameId = moduleInfo.Name.TextId;
                gsdmlModule.OrderNumber = moduleInfo.GetOrderNumber();
                gsdmlModule.CategoryId = Data.Categories.GetCategory(moduleInfo.CategoryRef);
                gsdmlModule.SubCategoryId = Data.Categories.GetCategory(moduleInfo.SubCategory1Ref);
                gsdmlModule.SoftwareRelease = moduleInfo.SoftwareRelease.Value;
                gsdmlModule.Id = dap.ID;
                gsdmlModule.IsInterfaceModule = true;
                // Only the first graphic is used. When Graphics is null or empty, ModuleImage is
                // left unset.
                var grapic = dap.Graphics?.FirstOrDefault();
                if (grapic != null)
                {
                    gsdmlModule.ModuleImage = Data.Graphics.GetGraphicPath(grapic.GraphicItemTarget);
                }
            }
            return modules;
        }

        /// <summary>
        /// The usable submodules are taken first, and the module's virtual submodule items are used
        /// only when there are none. Entries without ModuleInfo are dropped, and the ident number
        /// is copied as the profile string.
        /// </summary>
        public IList<SubmoduleGsdml> ParseSubmoduleValue(ModuleItemT module)
        {
            var submodules = new List<SubmoduleGsdml>();

            var submoduleItems = Data.Profile.GetUsableSubmoduleItems(module);
            // For example, a module with zero usable submodules and two virtual ones yields two
            // entries, both built from the virtual items.
            if (!submoduleItems.Any())
            {
                submoduleItems = module.GetVirtualSubmoduleItems();
            }
            if (submoduleItems.Any())
            {
                foreach (var item in submoduleItems)
                {
                    var moduleInfo = item.ModuleInfo;
                    if (moduleInfo == null)
                        continue;

                    var nameId = moduleInfo.Name.TextId;
                    var submodule = new SubmoduleGsdml()
                    {
                        SubmoduleIdentNumber = item.SubmoduleIdentNumber,
                        Name = Data.LanguageDictionary.GetLanguageString(nameId),
                        Id = item.ID
                    };
                    submodules.Add(submodule);
                }
            }

            return submodules;
        }

        /// <summary>
        /// Yields at most one module. When the DAP lookup finds a match it is returned at once and
        /// the module-item lookup never runs. An empty list means neither source matched or the
        /// module item has no ModuleInfo.
        /// </summary>
        public IEnumerable<IGsdmlModule> GetModule(uint moduleIdentNumber, uint submoduleIdentNumber,
        string orderNumber, string virtualModuleItemId, string dapOrderNumber)
        {
            var modules = new List<IGsdmlModule>();

            var moduleFromDap = GetModuleFromDap(moduleIdentNumber, submoduleIdentNumber, orderNumber);
            if (moduleFromDap.Any())
            {
                modules.AddRange(moduleFromDap);
                return modules;
            }

            var moduleItem = Data.Profile.GetModuleItem(moduleIdentNumber, submoduleIdentNumber, orderNumber,
                                virtualModuleItemId, dapOrderNumber);
            if (moduleItem == null)
                return modules;
            var daps = Data.Profile.GetDeviceAccessPointItemT();
            var dap = daps.FirstOrDefault(x => x.ModuleIdentNumber.ParseModuleIdentNumber() == moduleIdentNumber);

            var moduleInfo = moduleItem.ModuleInfo;
            if (moduleInfo == null)
                return modules;
            var gsdmlModule = new GsdmlModule();
            // The groups are built from every module item with this ident number, the same way
            // GetModules does it.
            gsdmlModule.VirtualSubmoduleItems = GetVirtualSubmoduleItems(moduleIdentNumber);

            gsdmlModule.CategoryId = Data.Categories.GetCategory(moduleInfo.CategoryRef);
            gsdmlModule.SubCategoryId = Data.Categories.GetCategory(moduleInfo.SubCategory1Ref);
            var infoTextId = moduleInfo.InfoText.TextId;
            gsdmlModule.InfoText = Data.LanguageDictionary.GetLanguageString(infoTextId);
            var nameId = moduleInfo.Name.TextId;
            // Written as the hex string of the argument rather than copied from the item.
            gsdmlModule.ModuleIdentNumber = moduleIdentNumber.ConvertToHexString();
            gsdmlModule.Name = Data.LanguageDictionary.GetLanguageString(nameId);
            gsdmlModule.NameId = moduleInfo.Name.TextId;
            gsdmlModule.Id = moduleItem.ID;
            gsdmlModule.OrderNumber = moduleInfo.GetOrderNumber();
            // Narrowed to the requested submodule ident number and virtual item id, unlike
            // ParseSubmoduleValue, which takes all of them.
            var submodules = GetSubmodules(moduleItem, submoduleIdentNumber, virtualModuleItemId);
            gsdmlModule.Submodules.AddRange(submodules);
            // Among the methods here, only this path sets PhysicalSubSlots.
            gsdmlModule.PhysicalSubSlots = moduleItem.GetPhysicalSubSlots();
            var submoduleList = ParseSubslots(moduleItem);
            gsdmlModule.Subslots.AddRange(submoduleList);
            modules.Add(gsdmlModule);
            return modules;
        }

        /// <summary>
        /// Builds one module per DAP entry whose order number equals the argument. When
        /// filterMfModules is true, only DAPs whose first virtual submodule has a parameter record
        /// with Index "4130" are kept. When it is false, every DAP with that order number is
        /// returned.
        /// </summary>
        public IEnumerable<IGsdmlModule> GetMultifieldbusGsdmlModules(string orderNumber, bool filterMfModules)
        {
            var modules = new List<IGsdmlModule>();
            var daps = Data.Profile.GetDeviceAccessPointItemT().Where(d => d.ModuleInfo.GetOrderNumber() == orderNumber);
            foreach (var dap in daps)
            {
                // Only the first virtual submodule is checked. A missing submodule, record list or
                // item list gives null, which the filter treats like an empty set.
                var recordDataSet = dap.VirtualSubmoduleList.FirstOrDefault()?.RecordDataList?.ParameterRecordDataItem?.ToList()
                    .Where(x => x.Index.Equals("4130", StringComparison.InvariantCultureIgnoreCase)).ToList();
                // With the filter off, recordDataSet is computed but does not affect the result.
                if (filterMfModules && (recordDataSet == null || recordDataSet.Count == 0))
                {
                    continue;
                }
                var moduleInfo = dap.ModuleInfo;
                var gsdmlModule = new GsdmlModule();
                // The groups come from every DAP entry that has this ident number, not only the
                // current one.
                gsdmlModule.VirtualSubmoduleItems = GetDapVirtualSubmoduleItems(dap.ModuleIdentNumber.ParseModuleIdentNumber());
                gsdmlModule.CategoryId = Data.Categories.GetCategory(moduleInfo.CategoryRef);
                gsdmlModule.SubCategoryId = Data.Categories.GetCategory(moduleInfo.SubCategory1Ref);
                // The category id itself is passed to the language dictionary as the text id to
                // get the display name.
                gsdmlModule.CategoryName = Data.LanguageDictionary.GetLanguageString(gsdmlModule.CategoryId);
                gsdmlModule.SubCategoryName = Data.LanguageDictionary.GetLanguageString(gsdmlModule.SubCategoryId);
                var infoTextId = moduleInfo.InfoText.TextId;
                gsdmlModule.InfoText = Data.LanguageDictionary.GetLanguageString(infoTextId);
                var nameId = moduleInfo.Name.TextId;
                // Parsing and then hex-converting puts the ident number in the same form that
                // GetModule and GetModuleFromDap write.
                gsdmlModule.ModuleIdentNumber = dap.ModuleIdentNumber.ParseModuleIdentNumber().ConvertToHexString();
                gsdmlModule.Name = Data.LanguageDictionary.GetLanguageString(nameId);
                gsdmlModule.Id = dap.ID;
                gsdmlModule.OrderNumber = moduleInfo.GetOrderNumber();
                gsdmlModule.SoftwareRelease = moduleInfo.SoftwareRelease.Value;

                var grapic = dap.Graphics?.FirstOrDefault();
                if (grapic != null)
                {
                    gsdmlModule.ModuleImage = Data.Graphics.GetGraphicPath(grapic.GraphicItemTarget);
                }

                // Slot layout and application input and output lengths are set only here, taken
                // straight from the DAP entry.
                gsdmlModule.PhysicalSlots = dap.GetPhysicalSlots();
                gsdmlModule.MaxApplicationInputLength = dap.GetMaxApplicationInputLength();
                gsdmlModule.MaxApplicationOutputLength = dap.GetMaxApplicationOutputLength();
                gsdmlModule.ApplicationLengthIncludesIOxS = dap.GetApplicationLengthIncludesIOxS();
                gsdmlModule.NumberOfSubmodules = dap.NumberOfSubmodules;
                if (dap.SubslotList != null)
                {
                    foreach (var item in dap.SubslotList)
                    {
                        // Name keeps the raw text id without a dictionary lookup, and these
                        // subslots get no UseableSubmodules.
                        var subslotItem = new SubslotItem { Name = item.TextId, TextId = item.TextId, SubslotNumber = item.SubslotNumber };
                        gsdmlModule.Subslots.Add(subslotItem);
                    }
                }

                modules.Add(gsdmlModule);
            }

            return modules;
        }

        /// <summary>
        /// The useable submodules are resolved once per module. Each subslot gets its own list
        /// through ToList, so adding or removing entries on one subslot leaves the others alone.
        /// The SubmoduleGsdml objects inside those lists are still shared between subslots.
        /// </summary>
        private List<SubslotItem> ParseSubslots(ModuleItemT moduleNode)
        {
            var subslotsList = new List<SubslotItem>();
            var subSlotListTSubslotItems = moduleNode.GetSubslotList();
            var userableSubmodules = ParseUseableSubmodules(moduleNode);

            foreach (var subSlotListTSubslotItem in subSlotListTSubslotItems)
            {
                var listItem = new SubslotItem
                {
                    SubslotNumber = subSlotListTSubslotItem.SubslotNumber,
                    TextId = subSlotListTSubslotItem.TextId,
                    Name = Data.LanguageDictionary.GetLanguageString(subSlotListTSubslotItem.TextId),
                    UseableSubmodules = userableSubmodules.ToList()
                };

                subslotsList.Add(listItem);
            }

            return subslotsList;
        }

        /// <summary>
        /// Resolves each reference by matching its target against the ID of all profile submodules,
        /// and the first match wins. References with no match are dropped, and a repeated reference
        /// yields a repeated entry.
        /// </summary>
        private List<UseableSubmoduleItem> ParseUseableSubmodules(ModuleItemT moduleNode)
        {
            var usableSubmoduleItems = new List<UseableSubmoduleItem>();
            var useableSubmodulesTSubmoduleItemRefs = moduleNode.GetUseableSubmodules();

            var submoduleItems = Data.Profile.GetSubmodulesT();
            foreach (var useableSubmodulesTSubmoduleItemRef in useableSubmodulesTSubmoduleItemRefs)
            {
                var item = submoduleItems.FirstOrDefault(p => p.ID.Equals(useableSubmodulesTSubmoduleItemRef.SubmoduleItemTarget));
                if (item != null)
                {
                    var submodule = new SubmoduleGsdml()
                    {
                        SubmoduleIdentNumber = item.SubmoduleIdentNumber,
                        Name = Data.LanguageDictionary.GetLanguageString(item.ModuleInfo.Name.TextId),
                        Id = item.ID
                    };

                    var userableSubmodules = new UseableSubmoduleItem
                    {
                        Submodule = submodule,
                        SubmoduleItemTarget = useableSubmodulesTSubmoduleItemRef.SubmoduleItemTarget
                    };
                    usableSubmoduleItems.Add(userableSubmodules);
                }
            }

            return usableSubmoduleItems;
        }

        /// <summary>
        /// Takes the usable submodule that matches the ident number and virtual item id. Only when
        /// there is none does it fall back to the module's matching virtual submodules.
        /// </summary>
        public IList<SubmoduleGsdml> GetSubmodules(ModuleItemT module, uint submoduleIdentNumber,
            string virtualModuleItemId)
        {
            var submodules = new List<SubmoduleGsdml>();
            var submoduleItem = Data.Profile.GetUsableSubmoduleItem(module, submoduleIdentNumber, virtualModuleItemId, false);
            var submoduleItems = new List<SubmoduleItemBaseT>();

            if (submoduleItem != null)
            {
                submoduleItems.Add(submoduleItem);
            }

            if (!submoduleItems.Any())
            {
                var virtualSubmodules = module.GetVirtualSubmoduleItems(submoduleIdentNumber, virtualModuleItemId, false);
                submoduleItems.AddRange(virtualSubmodules);
            }

            foreach (var item in submoduleItems)
            {
                var moduleInfo = item.ModuleInfo;
                if (moduleInfo == null)
                    continue;

                var nameId = moduleInfo.Name.TextId;
                // Every entry gets the requested ident number in hex, not the item's own value, so
                // all returned submodules show the same number.
                var submodule = new SubmoduleGsdml()
                {
                    SubmoduleIdentNumber = submoduleIdentNumber.ConvertToHexString(),
                    Name = Data.LanguageDictionary.GetLanguageString(nameId),
                    Id = item.ID
                };
                submodules.Add(submodule);
            }

            return submodules;
        }

        /// <summary>
        /// Returns an empty list when no DAP entry matches. Otherwise it returns a single interface
        /// module whose submodules come from the DAP's virtual submodule list.
        /// </summary>
        public IList<IGsdmlModule> GetModuleFromDap(uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber)
        {
            var modules = new List<IGsdmlModule>();
            var dap = Data.Profile.GetDeviceAccessPointEntry(moduleIdentNumber, submoduleIdentNumber, orderNumber);
            if (dap == null)
            {
                return modules;
            }

            var moduleInfo = dap.ModuleInfo;
            var gsdmlModule = new GsdmlModule();
            // Added first. Because the list holds the reference, the later assignments still show.
            modules.Add(gsdmlModule);

            gsdmlModule.InfoText = Data.LanguageDictionary.GetLanguageString(moduleInfo.InfoText.TextId);
            gsdmlModule.ModuleIdentNumber = moduleIdentNumber.ConvertToHexString();
            gsdmlModule.Name = Data.LanguageDictionary.GetLanguageString(moduleInfo.Name.TextId);
            gsdmlModule.NameId = moduleInfo.Name.TextId;
            gsdmlModule.Id = dap.ID;
            gsdmlModule.OrderNumber = moduleInfo.GetOrderNumber();
            gsdmlModule.CategoryId = Data.Categories.GetCategory(moduleInfo.CategoryRef);
            gsdmlModule.IsInterfaceModule = true;
            gsdmlModule.SubCategoryId = Data.Categories.GetCategory(moduleInfo.SubCategory1Ref);
            var graphic = dap.Graphics?.FirstOrDefault();
            if (graphic != null)
            {
                gsdmlModule.ModuleImage = Data.Graphics.GetGraphicPath(graphic.GraphicItemTarget);
            }

            // Each virtual submodule with ModuleInfo becomes a submodule whose name is resolved
            // from its own text id.
            foreach (var module in dap.VirtualSubmoduleList)
            {
                var moduleInfo2 = module.ModuleInfo;
                if (moduleInfo2 == null)
                    continue;

                var nameId = moduleInfo2.Name.TextId;
                var submodule = new SubmoduleGsdml()
                {
                    SubmoduleIdentNumber = module.SubmoduleIdentNumber,
                    Name = Data.LanguageDictionary.GetLanguageString(nameId),
                    Id = module.ID
                };
                gsdmlModule.Submodules.Add(submodule);
            }

            return modules;
        }

        /// <summary>
        /// Groups the DAPs' virtual submodules by the DAP's resolved display name, not the
        /// submodule's. The first submodule under a new name creates the group, and its id, order
        /// number and ident number become the group header. Every submodule, including that first
        /// one, is then added as an item. For example, if DAP A named X has s1 and s2 and DAP B
        /// also resolves to X with s3, the result is one group headed by s1 that holds s1, s2 and
        /// s3.
        /// </summary>
        public List<VirtualSubmoduleItems> GetDapVirtualSubmoduleItems(uint moduleIdentNumber)
        {
            var items = new List<VirtualSubmoduleItems>();
            var daps = Data.Profile.GetDeviceAccessPointItemT(moduleIdentNumber);
            foreach (var dap in daps)
            {
                var moduleInfo = dap.ModuleInfo;
                if (moduleInfo == null)
                    continue;

                var nameId = moduleInfo.Name.TextId;
                var moduleOrderNumber = moduleInfo.GetOrderNumber();
                foreach (var virtualModule in dap.VirtualSubmoduleList.ToList())
                {
                    var moduleItemId = virtualModule.ID;
                    var submoduleIdentNumber = virtualModule.SubmoduleIdentNumber;
                    var subslotsString = virtualModule.FixedInSubslots;
                    var itemName = Data.LanguageDictionary.GetLanguageString(nameId);
                    // Matching is by exact string equality on the resolved name, so two DAPs with
                    // identical display text merge into one group.
                    var item = items.FirstOrDefault(p => p.ModuleName == itemName);
                    if (item == null)
                    {
                        item = new VirtualSubmoduleItems(moduleItemId, moduleOrderNumber, itemName, submoduleIdentNumber);
                        items.Add(item);
                    }
                    var virtualSubmodule = new VirtualSubmoduleItem(moduleItemId, moduleOrderNumber,
                        itemName, submoduleIdentNumber, subslotsString);
                    item.Items.Add(virtualSubmodule);
                }
            }

            return items;
        }

        /// <summary>
        /// Applies the same grouping as GetDapVirtualSubmoduleItems to module items, reading their
        /// virtual submodules through GetVirtualSubmoduleList.
        /// </summary>
        public List<VirtualSubmoduleItems> GetVirtualSubmoduleItems(uint moduleIdentNumber)
        {
            var items = new List<VirtualSubmoduleItems>();
            var modules = Data.Profile.GetModuleItemT(moduleIdentNumber);
            foreach (var module in modules)
            {
                var moduleInfo = module.ModuleInfo;
                if (moduleInfo == null)
                    continue;

                var nameId = moduleInfo.Name.TextId;
                var moduleOrderNumber = moduleInfo.GetOrderNumber();
                // ToList iterates over a snapshot of the virtual submodule list.
                foreach (var virtualModule in module.GetVirtualSubmoduleList().ToList())
                {
                    var moduleItemId = virtualModule.ID;
                    var submoduleIdentNumber = virtualModule.SubmoduleIdentNumber;
                    var subslotsString = virtualModule.FixedInSubslots;
                    var itemName = Data.LanguageDictionary.GetLanguageString(nameId);
                    // The group key is the module item's resolved name, so module items with the
                    // same display text share one group even if their ids differ.
                    var item = items.FirstOrDefault(p => p.ModuleName == itemName);
                    if (item == null)
                    {
                        item = new VirtualSubmoduleItems(moduleItemId, moduleOrderNumber, itemName, submoduleIdentNumber);
                        items.Add(item);
                    }
                    var virtualSubmodule = new VirtualSubmoduleItem(moduleItemId, moduleOrderNumber,
                        itemName, submoduleIdentNumber, subslotsString);
                    item.Items.Add(virtualSubmodule);
                }
            }

            return items;
        }
    }
}
