using System;
using Velteza.Gsdml.Domain.Interfaces;

namespace Velteza.Gsdml.Parsing.Domain
{
    /// <summary>
    /// Raised when a GSDML file was loaded.
    /// </summary>
    public class GsdmlFileLoadedEventArgs : EventArgs
    {
        public IGsdmlProfile Profile { get; set; }
    }
}
