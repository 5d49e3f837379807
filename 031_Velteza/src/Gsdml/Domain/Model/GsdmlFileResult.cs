using System.Collections.Generic;
using System.Linq;
using Velteza.Gsdml.Domain.Interfaces;

namespace Velteza.Gsdml.Domain.Model
{
    public class GsdmlFileResult : IGsdmlFileResult
    {
        /// <summary>
        /// Computed on every read: any error makes it false, even when profiles were loaded.
        /// </summary>
        public bool IsSuccess => !Errors.Any();

        public IList<IGsdmlProfile> Profiles { get; } = new List<IGsdmlProfile>();

        public IList<string> Errors { get; } = new List<string>();
    }
}
