using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A submodule that may be plugged into a module.
    /// </summary>
    public interface IGsdmlUseableSubmoduleItem
    {
        string SubmoduleItemTarget { get; set; }

        List<uint> AllowedInSubslots { get; set; }

        List<uint> UsedInSubslots { get; set; }

        IGsdmlSubmodule Submodule { get; set; }
    }
}
