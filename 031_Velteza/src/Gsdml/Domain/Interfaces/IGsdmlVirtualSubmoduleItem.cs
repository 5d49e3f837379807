using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A virtual submodule of a module.
    /// </summary>
    public interface IGsdmlVirtualSubmoduleItem
    {
        string Id { get; set; }

        string OrderNumber { get; set; }

        string ModuleId { get; set; }

        string ModuleName { get; set; }

        uint SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// A hash set, so repeated subslot numbers collapse and no order is kept.
        /// </summary>
        HashSet<int> FixedInSubslots { get; set; }

        uint Api { get; set; }

        IGsdmlSubmodule Submodule { get; set; }
    }
}
