using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A submodule of a module.
    /// </summary>
    public interface IGsdmlSubmodule
    {
        string Id { get; set; }

        uint Api { get; set; }

        string TextId { get; set; }

        string Name { get; set; }

        uint SubmoduleIdentNumber { get; set; }

        bool IsUseableSubmodule { get; set; }

        bool PROFIsafeSupported { get; set; }

        IGsdmlIsochroneMode IsochroneMode { get; set; }

        /// <summary>
        /// These are hash sets, so a subslot listed twice counts once and their order is not kept.
        /// </summary>
        HashSet<int> FixedInSubslots { get; set; }

        HashSet<int> AllowedInSubSlots { get; set; }

        HashSet<int> UsedInSubslots { get; set; }
    }
}
