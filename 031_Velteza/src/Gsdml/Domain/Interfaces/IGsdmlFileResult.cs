using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// What loading one or more GSDML files gave.
    /// </summary>
    public interface IGsdmlFileResult
    {
        bool IsSuccess { get; }

        IList<IGsdmlProfile> Profiles { get; }

        /// <summary>One line per file that could not be loaded.</summary>
        IList<string> Errors { get; }
    }
}
