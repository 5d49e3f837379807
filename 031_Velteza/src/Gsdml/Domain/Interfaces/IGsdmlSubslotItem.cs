using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A subslot of a module with the submodules it takes.
    /// </summary>
    public interface IGsdmlSubslotItem
    {
        string Name { get; set; }

        ushort SubslotNumber { get; set; }

        string TextId { get; set; }

        IList<IGsdmlUseableSubmoduleItem> UseableSubmodules { get; }

        void AddUseableSubmodulesRange(IList<IGsdmlUseableSubmoduleItem> useableSubmoduleItems);
    }
}
