/*
 * Declares the settable data one module entry carries: identity and catalogue text, slot placement
 * sets, application input and output length limits, and lists of submodules, virtual submodule
 * items and subslots. It declares no behavior, so each implementer decides how the values get
 * filled and kept consistent.
 */
using System.Collections.Generic;

namespace Dorroro.Gsdml.Interfaces
{
    public interface IGsdmlModule
    {
        uint Api { get; set; }
        string ModuleIdentNumber { get; set; }

        string CategoryId { get; set; }

        string SubCategoryId { get; set; }

        bool IsInterfaceModule { get; set; }

        string CategoryName { get; set; }
        string SubCategoryName { get; set; }

        string Name { get; set; }
        string NameId { get; set; }

        string Id { get; set; }

        string InfoText { get; set; }
        string OrderNumber { get; set; }

        string SoftwareRelease { get; set; }

        /// <summary>
        /// Slot numbers sit in a HashSet, so a duplicate number is stored once and no order is
        /// kept.
        /// </summary>
        HashSet<int> PhysicalSlots { get; set; }

        /// <summary>
        /// As ushort, each length can range only from 0 through 65535.
        /// </summary>
        ushort MaxApplicationInputLength { get; set; }

        ushort MaxApplicationOutputLength { get; set; }

        bool ApplicationLengthIncludesIOxS { get; set; }

        HashSet<int> PhysicalSubSlots { get; set; }

        uint NumberOfSubmodules { get; set; }


        string ModuleImage { get; set; }

        bool IsGSDMLAvailable { get; set; }

        List<SubmoduleGsdml> Submodules { get; set; }

        List<VirtualSubmoduleItems> VirtualSubmoduleItems { get; set; }

        HashSet<int> AllowedInSlots { get; set; }

        HashSet<int> FixedInSlots { get; set; }

        bool IsFailSafe { get; set; }

        List<SubslotItem> Subslots { get; set; }

        MultiFieldbus MfDeviceAdonData { get; set; }
    }
}
