/*
 * Holds a single flag telling whether the submodule requires isochrone mode, exposed through
 * IGsdmlIsochroneMode.
 */
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class SubmoduleIsochroneMode : IGsdmlIsochroneMode
    {
        #region Public Properties
        public bool IsochroneModeRequired { get; set; }
        #endregion // Public Properties
    }
}
