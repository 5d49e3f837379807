using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A head module (DAP) or module of a GSDML file.
    /// </summary>
    public interface IGsdmlModule
    {
        uint Api { get; set; }

        uint ModuleIdentNumber { get; set; }

        string Id { get; set; }

        string Name { get; set; }

        string NameId { get; set; }

        string InfoText { get; set; }

        string OrderNumber { get; set; }

        string SoftwareRelease { get; set; }

        string CategoryId { get; set; }

        string SubCategoryId { get; set; }

        string CategoryName { get; set; }

        string SubCategoryName { get; set; }

        bool IsInterfaceModule { get; set; }

        bool IsFailSafe { get; set; }

        bool IsGsdmlAvailable { get; set; }

        string ModuleImage { get; set; }

        /// <summary>
        /// The slot sets are hash sets, so a slot given twice counts once and their order is not
        /// kept.
        /// </summary>
        HashSet<int> PhysicalSlots { get; set; }

        HashSet<int> PhysicalSubSlots { get; set; }

        HashSet<int> AllowedInSlots { get; set; }

        HashSet<int> FixedInSlots { get; set; }

        ushort MaxApplicationInputLength { get; set; }

        ushort MaxApplicationOutputLength { get; set; }

        bool ApplicationLengthIncludesIOxS { get; set; }

        /// <summary>
        /// A settable count kept apart from Submodules; this interface does not tie the two
        /// together.
        /// </summary>
        uint NumberOfSubmodules { get; set; }

        /// <summary>
        /// These lists have no setters; ranges are appended through the matching Add...Range
        /// methods.
        /// </summary>
        IList<IGsdmlSubmodule> Submodules { get; }

        IList<IGsdmlSubslotItem> Subslots { get; }

        IList<IGsdmlVirtualSubmoduleItems> VirtualSubmoduleItems { get; }

        void AddSubmodulesRange(IList<IGsdmlSubmodule> submodules);

        void AddSubslotRange(IList<IGsdmlSubslotItem> subslots);

        void AddVirtualSubmoduleItemsRange(IList<IGsdmlVirtualSubmoduleItems> virtualSubmoduleItems);
    }
}
