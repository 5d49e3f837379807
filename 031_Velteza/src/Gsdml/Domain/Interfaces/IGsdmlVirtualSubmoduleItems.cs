using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// The virtual submodules of a module.
    /// </summary>
    public interface IGsdmlVirtualSubmoduleItems
    {
        string Id { get; set; }

        string OrderNumber { get; set; }

        string ModuleId { get; set; }

        string ModuleName { get; set; }

        uint SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// Items has no setter; entries are added one at a time through AddVirtualSubmoduleItem.
        /// </summary>
        IList<IGsdmlVirtualSubmoduleItem> Items { get; }

        void AddVirtualSubmoduleItem(IGsdmlVirtualSubmoduleItem virtualSubmoduleItem);
    }
}
