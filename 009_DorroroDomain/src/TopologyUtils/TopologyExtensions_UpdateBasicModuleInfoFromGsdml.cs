/*
 * Fills a scanned module's name, description, image, order number, category, useable submodule
 * lists and virtual submodule choice from GSDML data found through an IGsdmlManager.
 * UpdateBasicModuleInfoFromGsdml runs the shared submodule selector, then walks the submodules
 * from last to first with one manager lookup per submodule ident number. Each hit names that
 * submodule, but only the pass at index 0 copies module-level fields and calls SetSubmodules,
 * SetVirtualSubmoduleItem and SetModuleCategory. SetModuleCategory picks category strings, falling
 * back to the name ID, and hands them to the static classifier.
 */
namespace Dorroro.Domain.TopologyUtils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dorroro.Gsdml;
    using Dorroro.Gsdml.Extensions;
    using Dorroro.Gsdml.Interfaces;
    using Dorroro.Utilities;

    using Velteza.Common.Extensions;
    using Velteza.Scanner.Domain.Utils;

    using Domain;
    using Factory;
    using SubmoduleSelection.Domain;
    using SubmoduleSelection.Factory;

    /// <summary>
    ///  Extensions for <see cref="Topology"/> with GSDML data.
    /// </summary>
    public static partial class TopologyExtensions
    {
        /// <summary>
        /// Both helpers are built once by their factories when the class is initialized and are
        /// shared by every call for every module.
        /// </summary>
        private static ICategoryClassifier categoryClassifier = new CategoryClassifierFactory().Create();
        private static ISubmoduleSelector submoduleSelector = new SubmoduleSelectorFactory().Create();

        /// <summary>
        /// Updates basic information about the module using GSDML files.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="vendorId">The vendor ID.</param>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="gsdmlManager">The GSDML manager.</param>
        /// <param name="dapOrderNumber">The DAP's modules order number.</param>
        /// <returns><see cref="IGsdmlModule"/>.</returns>
        public static IGsdmlModule UpdateBasicModuleInfoFromGsdml(this IModule module, string vendorId, string deviceId, IGsdmlManager gsdmlManager, string dapOrderNumber)
        {
            // Ends as the result of the last lookup made, which after a full pass is the one for
            // index 0; it stays null when the module has no submodules or a FormatException comes
            // before the first lookup.
            IGsdmlModule gsdmlModule = null;

            try
            {
                // A FormatException from here or later in the loop is caught below; it ends the
                // update and keeps the fields set so far.
                var moduleIdentNumber = module.ModuleIdentNumber.ParseModuleIdentNumber();

                submoduleSelector.Select(module);
                // The snapshot fixes the loop range. SetSubmodules may append artificial
                // submodules during the pass for index 0, which is the last pass, so appended
                // items are never visited and earlier indexes still point at original items.
                var unselectedSubmodules = module.Submodules.ToList();

                // reverse for loop - submodule list is updateable
                for (var index = unselectedSubmodules.Count - 1; index >= 0; index--)
                {
                    var submodule = module.Submodules[index];
                    var submoduleIdentNumber = submodule.SubmoduleIdentNumber;

                    // Only the pass for index 0 sends the module's cleaned order number (empty
                    // without an IM record), and GetOrderNumber also rewrites module.OrderNumber
                    // in place. An already selected virtual submodule item replaces both Id and
                    // order number for every pass.
                    var orderNumber = index == 0 ? module.GetOrderNumber() : string.Empty;
                    var id = string.Empty;
                    if (module.SelectedVirtualSubmoduleItem != null)
                    {
                        id = module.SelectedVirtualSubmoduleItem.Id;
                        orderNumber = module.SelectedVirtualSubmoduleItem.OrderNumber;
                    }

                    gsdmlModule = gsdmlManager.GetModule(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber, orderNumber, id, dapOrderNumber);
                    if (gsdmlModule != null)
                    {
                        // add default submodule - module
                        if (index == 0)
                        {
                            var orderNumberCopy = string.IsNullOrEmpty(gsdmlModule.OrderNumber) ? string.Empty : gsdmlModule.OrderNumber;
                            module.ModuleName = gsdmlModule.Name;
                            module.ID = gsdmlModule.Id;
                            module.ModuleDesc = gsdmlModule.InfoText;
                            module.ModuleImage = gsdmlModule.ModuleImage;
                            module.IsFailSafe = gsdmlModule.IsFailSafe;
                            module.OrderNumber = string.IsNullOrEmpty(module.OrderNumber) ? orderNumberCopy : module.OrderNumber;
                            module.IsInterfaceModule = gsdmlModule.IsInterfaceModule;
                            module.SetModuleCategory(gsdmlModule.CategoryId, gsdmlModule.SubCategoryId, gsdmlModule.NameId);

                            if (gsdmlModule.OrderNumber != null)
                            {
                                // && binds tighter than ||, so the module's number is kept when
                                // the GSDML number has a '*' or has a space the module's lacks.
                                // For example, GSDML "AB 12" with module "AB12" keeps "AB12", and
                                // GSDML "AB12" overwrites any module value; module.OrderNumber is
                                // non-null here after the assignment above.
                                module.OrderNumber = gsdmlModule.OrderNumber.Contains("*")
                                                     || gsdmlModule.OrderNumber.Contains(" ")
                                                        && !module.OrderNumber.Contains(" ")
                                    ? module.OrderNumber
                                    : gsdmlModule.OrderNumber;
                            }

                            module.IsGSDMLAvailable = gsdmlModule.IsGSDMLAvailable;

                            module.SetSubmodules(gsdmlModule.Subslots);

                            module.SetVirtualSubmoduleItem(gsdmlModule.VirtualSubmoduleItems.ToDomainItems(), submoduleIdentNumber);
                        }

                        // update normal submodules
                        var gsdmlSubmodules = gsdmlModule.Submodules.Where(p => p.SubmoduleIdentNumber.ParseHexToIntNumber() == (uint)submoduleIdentNumber).ToList();

                        var gsdmlSubmodule = gsdmlSubmodules.FirstOrDefault();
                        // When GSDML has as many matches as the module has submodules, they pair
                        // by position. For example, three submodules sharing one ident number with
                        // three matches give the one at index 2 the third match; otherwise the
                        // first match, if any, is used.
                        if (gsdmlSubmodules.Count == unselectedSubmodules.Count)
                        {
                            gsdmlSubmodule = gsdmlSubmodules[index];
                        }

                        if (gsdmlSubmodule != null)
                        {
                            submodule.Name = gsdmlSubmodule.Name;
                            submodule.Id = gsdmlSubmodule.Id;
                        }
                    }
                    else
                    {
                        // These texts stay unless the pass for index 0, which runs last, finds a
                        // module and overwrites them.
                        module.ModuleName = "Module not found in loaded GSDML files.";
                        module.ModuleDesc = "Module not found in loaded GSDML files.";
                        module.IsGSDMLAvailable = false;
                    }
                }
            }
            catch (FormatException)
            {
                // Ignore - module will be unknown
            }

            return gsdmlModule;
        }

        /// <summary>
        /// For each GSDML subslot, an existing submodule with that subslot number keeps a non-empty
        /// useable list and otherwise takes the GSDML one. A subslot with no submodule gets a new
        /// artificial submodule, appended at the end, with the subslot's first useable submodule
        /// preselected.
        /// </summary>
        private static void SetSubmodules(this IModule module, List<SubslotItem> subslots)
        {
            // set unupdated submodules
            foreach (var subslot in subslots)
            {
                var unselectedSubmodule = module.Submodules.FirstOrDefault(p => p.SubslotNumber == subslot.SubslotNumber);
                if (unselectedSubmodule != null)
                {
                    // if not already selected
                    unselectedSubmodule.UseableSubmodules = unselectedSubmodule.UseableSubmodules.Any()
                                                                ? unselectedSubmodule.UseableSubmodules
                                                                : subslot.UseableSubmodules.ToDomainItems();
                }
                else
                {
                    // it is artificial module
                    var artificialSubmodule = new Submodule
                                              {
                                                  UseableSubmodules = subslot.UseableSubmodules.ToDomainItems(),
                                                  SelectedUseableSubmodule = subslot.UseableSubmodules.FirstOrDefault().ToDomainItem(),
                                                  SubslotNumber = subslot.SubslotNumber,
                                                  IsArtificial = true
                                              };

                    module.Submodules.Add(artificialSubmodule);
                }
            }
        }

        /// <summary>
        /// Cleans the stored order number in place, then returns it only when an IM record exists
        /// and it is neither empty nor "N/A". For example, "AB12\0 " is stored and returned as
        /// "AB12", while "N/A" stays stored and returns empty.
        /// </summary>
        private static string GetOrderNumber(this IModule module)
        {
            if (!string.IsNullOrEmpty(module.OrderNumber) && module.OrderNumber != "N/A")
            {
                // delete terminating character '\0'
                module.OrderNumber = module.OrderNumber.Replace("\0", string.Empty).Trim();
            }

            var deviceOrderNumber = string.Empty;
            if (module.IMRecord != null)
            {
                deviceOrderNumber = module.OrderNumber == "N/A" || string.IsNullOrEmpty(module.OrderNumber) ? string.Empty : module.OrderNumber;
            }

            return deviceOrderNumber;
        }

        /// <summary>
        /// Replaces the module's virtual items when it has none, or when the new list is non-empty
        /// and its first item is unequal to the current first; an empty new list never clears
        /// existing items. After a replacement, an existing selection is looked up again by Id,
        /// otherwise one is picked by hex ident number and order number.
        /// </summary>
        private static void SetVirtualSubmoduleItem(this IModule module, List<Dorroro.Domain.Gsdml.VirtualSubmoduleItems> virtualSubmoduleItems, int submoduleIdentNumber)
        {
            var submoduleIdentNumberHex = submoduleIdentNumber.ConvertToHex8(true);
            if (!module.VirtualSubmoduleItems.Any() || (virtualSubmoduleItems.Any() && module.VirtualSubmoduleItems[0] != virtualSubmoduleItems[0]))
            {
                module.VirtualSubmoduleItems = virtualSubmoduleItems;

                if (module.SelectedVirtualSubmoduleItem != null)
                {
                    module.SelectedVirtualSubmoduleItem = module.VirtualSubmoduleItems.FirstOrDefault(p => p.Id == module.SelectedVirtualSubmoduleItem.Id);
                }
                else
                {
                    if (!string.IsNullOrEmpty(submoduleIdentNumberHex))
                    {
                        var virtualSubmoduleItem = module.VirtualSubmoduleItems.Where(p => p.SubmoduleIdentNumber.Equals(submoduleIdentNumberHex, StringComparison.InvariantCulture));

                        // if order numbers match, set virtualSubmodule
                        if (!string.IsNullOrEmpty(module.OrderNumber))
                        {
                            // With an order number set, only an item accepted by
                            // FilterOrderNumbers is chosen; if none is, the selection stays null
                            // instead of falling back to the first.
                            module.SelectedVirtualSubmoduleItem = virtualSubmoduleItem.FirstOrDefault(p => p.OrderNumber.FilterOrderNumbers(module.OrderNumber));
                        }
                        else
                        {
                            // else select first
                            module.SelectedVirtualSubmoduleItem = virtualSubmoduleItem.FirstOrDefault();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the module category.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="category">The category.</param>
        /// <param name="subCategory">The subCategory.</param>
        /// <param name="nameId">The nameId.</param>
        public static void SetModuleCategory(this IModule module, string category, string subCategory, string nameId)
        {
            // An empty category makes both values nameId, and an empty subcategory alone is
            // replaced by nameId. For example, ("C", null, "N") gives ("C", "N"), and ("", "X",
            // "N") gives ("N", "N").
            var cat = category;
            var subCat = subCategory;
            if (string.IsNullOrEmpty(category))
            {
                cat = nameId;
                subCat = nameId;
            }

            if (string.IsNullOrEmpty(subCat))
            {
                subCat = nameId;
            }

            // Only the subcategory is forced non-null; the category reaches the classifier as null
            // when both category and nameId are null.
            subCat = string.IsNullOrEmpty(subCat) ? string.Empty : subCat;
            categoryClassifier.Classify(module, cat, subCat);
        }
    }
}
