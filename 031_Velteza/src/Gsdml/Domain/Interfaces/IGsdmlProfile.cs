using System;
using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A loaded GSDML file.
    /// </summary>
    public interface IGsdmlProfile
    {
        string FilePath { get; }

        bool IsAddOn { get; }

        /// <summary>
        /// Only IsDefault can be set through this interface; the other members are read-only.
        /// </summary>
        bool IsDefault { get; set; }

        DateTime FileDate { get; }

        IGsdmlDevice Device { get; }

        IList<IGsdmlModule> Modules { get; }
    }
}
