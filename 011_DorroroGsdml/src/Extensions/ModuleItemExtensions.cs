/*
 * Finds module and submodule entries in a parsed GSDML device profile and reads their parameter
 * records. It works through a chain of fallbacks: it matches on module ident number and order
 * number, then on submodule ident number and item ID, and widens the match at each step that finds
 * nothing. GetModuleItem narrows the candidate modules and hands them to FilterModules, which runs
 * FindSelectedModuleItem up to three times with looser criteria each time. Submodules are found in
 * two places: a module's own virtual submodules, and its usable submodule references, which are
 * resolved by ID against the profile-wide submodule list. GetParameters and GetFParameters use
 * these lookups to reach the record data.
 */
using Dorroro.Gsdml.DeviceProfiles;
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Velteza.Common.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Gsdml.Extensions
{
    public static class ModuleItemExtensions
    {
        /// <summary>
        /// Uses CompareOrderNumbers with its defaults, so a module with no order number, or an
        /// empty or null orderNumber, always matches. The empty branch returns a new empty array,
        /// which is the same as an empty result.
        /// </summary>
        public static IList<ModuleItemT> GetModuleItems(this ISO15745Profile profile, string orderNumber)
        {
            var result = profile.GetModuleItemT().Where(p => GetOrderNumber(p.ModuleInfo).CompareOrderNumbers(orderNumber)).ToArray();
            if (!result.Any())
            {
                return new List<ModuleItemT>().ToArray();
            }
            return result;
        }

        /// <summary>
        /// Narrows the modules with this ident number by order number. If that filter removes every
        /// module, it returns the unfiltered ident list, so an order number that matches nothing
        /// leaves the result unchanged rather than empty.
        /// </summary>
        public static IList<ModuleItemT> GetModuleItems(this ISO15745Profile profile, uint moduleIdentNumber, string orderNumber)
        {
            var moduleItems												  = profile.GetModuleItemT(moduleIdentNumber);
            var moduleItemsNew											  = moduleItems.Where(p => GetOrderNumber(p.ModuleInfo).FilterOrderNumbers(orderNumber)).ToArray();
            if (!moduleItemsNew.Any())
            {
                return moduleItems;
            }
            return moduleItemsNew;
        }

        /// <summary>
        /// Returns the first module that holds a submodule matching the criteria, or null. The
        /// virtualModuleItemId argument is passed on as the virtual submodule item ID. Pass 2
        /// allows a submodule with a different ident number as long as the ID matches. Pass 3 also
        /// drops the ID, so any module with at least one virtual or resolvable usable submodule is
        /// accepted.
        /// </summary>
        private static ModuleItemT FilterModules(this ISO15745Profile profile, List<ModuleItemT> moduleItems, uint submoduleIdentNumber, string virtualModuleItemId)
        {
            ModuleItemT selectedModuleItem = null;

            //  Drei Durchläufe:
            //    1) Nur exakter Treffer mit virtualModuleItemId
            //    2) Anderes virtuelles Submodul mit selber ModuleIdentNumber
            //    3) selbes virtuelles Submodul mit selber ModuleIdentNumber


            selectedModuleItem = FindSelectedModuleItem(profile, 
                                                        moduleItems, 
                                                        submoduleIdentNumber, 
                                                        virtualModuleItemId, 
                                                        selectedModuleItem,
                                                        false);
            if (selectedModuleItem == null)
            {
                //  Suche auch nach anderem virtuellen Submodul (gleiche moduleIdentNo, andere virtualSubmoduleItemId)
                selectedModuleItem = FindSelectedModuleItem(profile, moduleItems, submoduleIdentNumber, virtualModuleItemId, selectedModuleItem, true);
                if (selectedModuleItem == null)
                {
                    //    3) selbes virtuelles Submodul mit selber ModuleIdentNumber
                    //       degradiere virtualSubmoduleId auf String.Empty
                    selectedModuleItem = FindSelectedModuleItem(profile, moduleItems, submoduleIdentNumber, string.Empty, selectedModuleItem, true);
                }
            }
            return selectedModuleItem;
        }


        // Kapselt den Suchablauf in eine Methode, um ihn wiederverwenden zu können.
        private static ModuleItemT FindSelectedModuleItem(ISO15745Profile profile,
                                                          List<ModuleItemT> moduleItems,
                                                          uint submoduleIdentNumber,
                                                          string virtualModuleItemId,
                                                          ModuleItemT selectedModuleItem,
                                                          bool getAnySubmodule)
        {
            // The first module in list order wins. Within a module, the virtual submodules are
            // checked before the usable references. After a module has been chosen, the null
            // checks stop later modules from replacing it, even though the loop keeps running.
            foreach (var p in moduleItems)
            {
                List<BuiltInSubmoduleItemT> virtualSubmoduleItems = p.GetVirtualSubmoduleItems(submoduleIdentNumber, virtualModuleItemId, getAnySubmodule);
                if (selectedModuleItem == null)
                {
                    if (virtualSubmoduleItems.Any())
                    {
                        selectedModuleItem = p;
                    }
                }
                
                SubmoduleItemT usableSubmoduleItems = profile.GetUsableSubmoduleItem(p, submoduleIdentNumber, virtualModuleItemId, getAnySubmodule);
                if (selectedModuleItem == null)
                {
                    if (usableSubmoduleItems != null)
                    {
                        selectedModuleItem = p;
                    }
                }
            }

            return selectedModuleItem;
        }

        /// <summary>
        /// Flattens the virtual submodules of all the given modules, then filters them by ident
        /// number and, if one is given, by ID. If nothing matches, the ident number is ignored.
        /// With an empty ID, that fallback returns every virtual submodule.
        /// </summary>
        public static IList<SubmoduleItemBaseT> GetVirtualSubmoduleItems(this IList<ModuleItemT> moduleItems, uint submoduleIdentNumber, string virtualSubmoduleItemId)
        {
            List<BuiltInSubmoduleItemT> result = moduleItems.SelectMany(p => p.GetVirtualSubmoduleList()).ToList();

            var submoduleItems =
                result.Where(p =>
                             (p.SubmoduleIdentNumber.ParseModuleIdentNumber() == submoduleIdentNumber) &&
                             (string.IsNullOrEmpty(virtualSubmoduleItemId) || p.ID == virtualSubmoduleItemId));
            if (!submoduleItems.Any())
            {
                submoduleItems = result.Where(p => string.IsNullOrEmpty(virtualSubmoduleItemId) || p.ID == virtualSubmoduleItemId);
            }

            return submoduleItems.Cast<SubmoduleItemBaseT>().ToList();
        }

        // neue Abkapselung der Methode
        public static List<BuiltInSubmoduleItemT> GetVirtualSubmoduleItems(this ModuleItemT moduleItem,
                                                                           uint submoduleIdentNumber,
                                                                           string virtualSubmoduleItemId,
                                                                           bool getAnySubmodule = false)
        {
            // GetVirtualSubmoduleList gives an empty array for a module without virtual
            // submodules, so the filters below never see null.
            var result = moduleItem.GetVirtualSubmoduleList();

            var submoduleItems =
                result.Where(p =>
                             p.SubmoduleIdentNumber.ParseModuleIdentNumber() == submoduleIdentNumber &&
                             (string.IsNullOrEmpty(virtualSubmoduleItemId) || p.ID == virtualSubmoduleItemId));

            // Only when getAnySubmodule is set does a failed ident match fall back to an ID-only
            // match. FindSelectedModuleItem relies on this to tell pass 1 apart from passes 2 and
            // 3.
            if (getAnySubmodule)
            {
                if (!submoduleItems.Any())
                {
                    submoduleItems = result.Where(p => string.IsNullOrEmpty(virtualSubmoduleItemId) || p.ID == virtualSubmoduleItemId);
                }
            }

            return submoduleItems.ToList();
        }

        /// <summary>
        /// Resolves each usable submodule reference to the profile submodules whose ID equals its
        /// target, using an exact comparison. In the first loop, the first reference that yields a
        /// match on ident number and ID (the ID compared case-insensitively) fixes the result, and
        /// the Any check stops later references from replacing it.
        /// </summary>
        public static IList<SubmoduleItemBaseT> GetUsableSubmoduleItems(this ISO15745Profile profile, IList<ModuleItemT> moduleItems, uint submoduleIdentNumber, string virtualSubmoduleItemId)
        {
            SubmoduleItemT[]    submodules           = profile.GetSubmodulesT();
            var					usableSubmodules     = moduleItems.SelectMany(p => p.GetUseableSubmodules()).ToList();

            IList<SubmoduleItemT> appliedSubmoduleItem = new List<SubmoduleItemT>();

            foreach (var usableSubmodule in usableSubmodules)
            {
                var searchedSubmodule = submodules.Where(p => p.ID == usableSubmodule.SubmoduleItemTarget).ToList();
                if (searchedSubmodule.Any())
                {
                    if (!appliedSubmoduleItem.Any())
                    {
                        appliedSubmoduleItem = searchedSubmodule.Where(p =>
                                                                       (string.IsNullOrEmpty(virtualSubmoduleItemId) ||
                                                                        p.ID.Equals(virtualSubmoduleItemId, StringComparison.InvariantCultureIgnoreCase)) &&
                                                                       p.SubmoduleIdentNumber.ParseModuleIdentNumber() == submoduleIdentNumber).ToList();
                    }
                }
            }

            // The second loop drops the ID filter and keeps only the ident number. Every reference
            // that resolves replaces the list, even with an empty list, so the last resolvable
            // reference decides the result.
            if (!appliedSubmoduleItem.Any())
            {
                foreach (var usableSubmodule in usableSubmodules)
                {
                    var searchedSubmodule = submodules.Where(p => p.ID == usableSubmodule.SubmoduleItemTarget).ToList();
                    if (searchedSubmodule.Any())
                    {
                        appliedSubmoduleItem = searchedSubmodule.Where(p => p.SubmoduleIdentNumber.ParseModuleIdentNumber() == submoduleIdentNumber).ToList();
                    }
                }
            }

            return appliedSubmoduleItem.Cast<SubmoduleItemBaseT>().ToList();
        }

        /// <summary>
        /// Returns every resolved usable submodule without filtering. A target ID that several
        /// references share, or that several profile submodules carry, adds an entry each time.
        /// </summary>
        public static IList<SubmoduleItemBaseT> GetUsableSubmoduleItems(this ISO15745Profile profile, ModuleItemT moduleItem)
        {
            SubmoduleItemT[]    submodules       = profile.GetSubmodulesT();
            var                 usableSubmodules = moduleItem.GetUseableSubmodules();

            IList<SubmoduleItemT> result = new List<SubmoduleItemT>();

            foreach (var usableSubmodule in usableSubmodules)
            {
                var searchedSubmodule = submodules.Where(p => p.ID == usableSubmodule.SubmoduleItemTarget).ToList();
                foreach (var submoduleItemT in searchedSubmodule)
                {
                    result.Add(submoduleItemT);
                }
            }
            return result.Cast<SubmoduleItemBaseT>().ToList();
        }

        public static IList<SubmoduleItemBaseT> GetVirtualSubmoduleItems(this ModuleItemT moduleItem)
        {
            return moduleItem.GetVirtualSubmoduleList().Cast<SubmoduleItemBaseT>().ToList();
        }

        /// <summary>
        /// A device access point found by GetDeviceAccessPointEntry takes priority. In that case,
        /// the parameter records of all its virtual submodules are returned, without filtering by
        /// submodule ident number or virtualSubmoduleItemId. If neither a DAP nor a submodule is
        /// found, the result is an empty array, not null.
        /// </summary>
        public static ParameterRecordDataT[] GetParameters(this ISO15745Profile profile, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            var result = new ParameterRecordDataT[0];
            var dap    = profile.GetDeviceAccessPointEntry(moduleIdentNumber, submoduleIdentNumber, orderNumber);
            if (dap != null)
            {
                result = dap.VirtualSubmoduleList.SelectMany(p => p.GetRecordDataList().GetParameterRecordDataItem()).ToArray();
                return result;
            }
            var moduleItems = profile.GetModuleItems(moduleIdentNumber, orderNumber).ToList();
            if (moduleItems.Any())
            {
                // Usable submodule references are tried first. Virtual submodules are read only
                // when no usable submodule matches.
                IList<SubmoduleItemBaseT> appliedSubmoduleItem = profile.GetUsableSubmoduleItems(moduleItems, submoduleIdentNumber, virtualSubmoduleItemId);
                if (!appliedSubmoduleItem.Any())
                {
                    appliedSubmoduleItem = moduleItems.GetVirtualSubmoduleItems(submoduleIdentNumber, virtualSubmoduleItemId);
                }
                if (appliedSubmoduleItem.Any())
                {
                    result = appliedSubmoduleItem.SelectMany(p => p.GetRecordDataList().GetParameterRecordDataItem()).ToArray();
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the opposite order to GetParameters: modules come first, and the DAP is consulted
        /// only when no module has this ident number. If nothing is found, the caller gets a new,
        /// default-constructed F_ParameterRecordDataT rather than null.
        /// </summary>
        public static F_ParameterRecordDataT GetFParameters(this ISO15745Profile profile, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId)
        {
            var result = new F_ParameterRecordDataT();

            var moduleItems = profile.GetModuleItems(moduleIdentNumber, orderNumber).ToList();
            if (moduleItems.Any())
            {
                IList<SubmoduleItemBaseT> appliedSubmoduleItem = profile.GetUsableSubmoduleItems(moduleItems, submoduleIdentNumber, virtualSubmoduleItemId);
                if (!appliedSubmoduleItem.Any())
                {
                    appliedSubmoduleItem = moduleItems.GetVirtualSubmoduleItems(submoduleIdentNumber, virtualSubmoduleItemId);
                }
                if (appliedSubmoduleItem.Any())
                {
                    // Takes the entry from the first matching submodule only. Later submodules are
                    // not read even if the first one has no F-parameter record.
                    result = appliedSubmoduleItem.Select(p => p.GetRecordDataList().GetFParameterRecordDataItem()).FirstOrDefault();
                }
            }
            else
            {
                var dap = profile.GetDeviceAccessPointEntry(moduleIdentNumber, submoduleIdentNumber, orderNumber);
                if (dap != null)
                {
                    result = dap.VirtualSubmoduleList.Select(p => p.GetRecordDataList().GetFParameterRecordDataItem()).FirstOrDefault();
                }
            }
            return result;
        }

        /// <summary>
        /// When dapOrderNumber is given, the only modules kept are those that a matching device
        /// access point lists in its UseableModules. A DAP without an order number counts as
        /// matching. The remaining modules are then filtered by ident number and order number.
        /// </summary>
        public static ModuleItemT GetModuleItem(this ISO15745Profile profile, uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualModuleItemId, string dapOrderNumber)
        {
            ModuleItemT[] moduleItems = profile.GetModuleItemT();
            if (!string.IsNullOrEmpty(dapOrderNumber))
            {
                var dapItems = profile.GetDeviceAccessPointItemT().Where(p => string.IsNullOrEmpty(GetOrderNumber(p.ModuleInfo)) || GetOrderNumber(p.ModuleInfo).FilterOrderNumbers(dapOrderNumber)).ToArray();
                moduleItems = moduleItems.Where(x => dapItems.Any(s => s.UseableModules.Select(y => y.ModuleItemTarget).Contains(x.ID))).ToArray();
            }
            var unfiltertedModules = moduleItems.Where(p => p.ModuleIdentNumber.ParseModuleIdentNumber() == moduleIdentNumber).ToList();
            var moduleItemsNew            = unfiltertedModules.ToList();
            if (!string.IsNullOrEmpty(orderNumber)) 
            {
                // A module without an order number always passes. The second attempt repeats the
                // filter with compareEmpty: true and runs only when the first attempt leaves
                // nothing.
                moduleItemsNew = moduleItemsNew.Where(p => string.IsNullOrEmpty(GetOrderNumber(p.ModuleInfo)) || GetOrderNumber(p.ModuleInfo).FilterOrderNumbers(orderNumber)).ToList();
                if (!moduleItemsNew.Any())
                {
                    moduleItemsNew = unfiltertedModules.Where(p => string.IsNullOrEmpty(GetOrderNumber(p.ModuleInfo)) || GetOrderNumber(p.ModuleInfo).FilterOrderNumbers(orderNumber, compareEmpty: true)).ToList();
                }
            }
            var moduleItem = profile.FilterModules(moduleItemsNew, submoduleIdentNumber, virtualModuleItemId);
            // If the order-filtered set yields no module, the whole search is repeated on the
            // ident-only list. When orderNumber is empty, both lists hold the same modules, so the
            // retry finds nothing new.
            return moduleItem ?? profile.FilterModules(unfiltertedModules, submoduleIdentNumber, virtualModuleItemId);
        }

        /// <summary>
        /// Returns the first profile submodule that a usable reference of this module resolves to
        /// and that matches the ident number and, if given, the ID. The ID is compared exactly
        /// here, unlike the case-insensitive comparison in GetUsableSubmoduleItems. Returns null
        /// when the module has no usable submodule list.
        /// </summary>
        public static SubmoduleItemT GetUsableSubmoduleItem(this ISO15745Profile profile, ModuleItemT moduleItem, uint submoduleIdentNumber, string virtualSubmoduleItemId, bool getAnySubmodule = false)
        {
            SubmoduleItemT[] submodules            = profile.GetSubmodulesT();
            var selectedSubmoduleItem = moduleItem.GetUseableSubmodules();
            SubmoduleItemT result					= null;

            if (selectedSubmoduleItem == null)
            {
                return result;
            }

            foreach (var useableSubmoduleItemRef in selectedSubmoduleItem)
            {
                var matchingSubmoduleItems = submodules.Where(p => p.ID == useableSubmoduleItemRef.SubmoduleItemTarget).ToList();
                // A reference is examined only while no result has been found, so reference order
                // decides the result. With getAnySubmodule set, each reference may fall back to an
                // ID-only match before the loop moves on to the next reference.
                if (matchingSubmoduleItems.Any() && result == null)
                {
                    result = matchingSubmoduleItems.FirstOrDefault(p =>
                                                                   p.SubmoduleIdentNumber.ParseModuleIdentNumber() == submoduleIdentNumber &&
                                                                   (string.IsNullOrEmpty(virtualSubmoduleItemId) || p.ID == virtualSubmoduleItemId));
                    if (result == null && getAnySubmodule)
                    {
                        result = matchingSubmoduleItems.FirstOrDefault(p => string.IsNullOrEmpty(virtualSubmoduleItemId) || p.ID == virtualSubmoduleItemId);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Compares two order numbers. Wildcards allowed.
        /// </summary>
        /// <param name="gsdmlOrderNumber">Order number from gsdml</param>
        /// <param name="searchedOrderNumber">Serached order number</param>
        /// <param name="compareOlderVersion">Without this option the firmware digit must match exact. The 0 in the 14th position matches all firmware version.</param>
        /// <param name="compareEmpty">If true empty strings always match.</param>
        public static bool CompareOrderNumbers(this string gsdmlOrderNumber, string searchedOrderNumber, bool compareOlderVersion = false, bool compareEmpty = true)
        {
            // With compareEmpty set, which is the default, an empty or null value on either side
            // matches anything.
            if (compareEmpty)
            {
                if (string.IsNullOrEmpty(gsdmlOrderNumber) || string.IsNullOrEmpty(searchedOrderNumber))
                {
                    return true;
                }
            }
            // The lengths must be equal even when wildcards are used. For example, "AB*D" matches
            // "ABXD" because the '*' skips index 2, but "AB*" does not match "ABXD".
            if (gsdmlOrderNumber.Length != searchedOrderNumber.Length)
            {
                return false;
            }
            for (int i = 0; i < gsdmlOrderNumber.Length; i++)
            {
                if (gsdmlOrderNumber[i] != '*')
                {
                    // Index 13 is the 14th character. With compareOlderVersion set, a '0' in the
                    // GSDML number at that position matches any character. Without that option,
                    // the character must match exactly.
                    if ((i == 13 && gsdmlOrderNumber[i] == '0') && compareOlderVersion)
                    {
                        continue;
                    }
                    if (gsdmlOrderNumber[i] != searchedOrderNumber[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Maps each category entry's ID to its text ID, in the order the profile returns the
        /// entries.
        /// </summary>
        public static ModuleCategoryList GetCategoryList(this ISO15745Profile profile)
        {
            var result = new ModuleCategoryList();
            foreach (var entry in profile.GetCategoryItemT())
            {
                var id = entry.ID;
                var text = entry.TextId;
                result.Add(id, text);
            }
            return result;
        }

        /// <summary>
        /// Returns the module's own array when there is one, so callers receive the same instance.
        /// Otherwise it returns a new empty array, so callers can enumerate without checking for
        /// null.
        /// </summary>
        public static BuiltInSubmoduleItemT[] GetVirtualSubmoduleList(this ModuleItemT moduleItem)
        {
            if (moduleItem.VirtualSubmoduleList == null)
            {
                return new BuiltInSubmoduleItemT[0];
            }
            return moduleItem.VirtualSubmoduleList;
        }

        /// <summary>
        /// An absent OrderNumber element becomes an empty string. Order-number filters treat an
        /// empty string as a wildcard, which is why modules without an order number pass those
        /// filters. The moduleInfo argument itself must not be null, because reading its
        /// OrderNumber would throw.
        /// </summary>
        public static string GetOrderNumber(this ModuleInfoT moduleInfo)
        {
            if (moduleInfo.OrderNumber != null)
            {
                return moduleInfo.OrderNumber.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// An absent SoftwareRelease element becomes an empty string, in the same way as in
        /// GetOrderNumber.
        /// </summary>
        public static string GetSoftwareRelease(this ModuleInfoT moduleInfo)
        {
            if (moduleInfo.SoftwareRelease != null)
            {
                return moduleInfo.SoftwareRelease.Value;
            }
            return string.Empty;
        }
    }
}
