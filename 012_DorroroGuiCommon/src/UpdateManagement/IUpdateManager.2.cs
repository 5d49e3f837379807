using Velteza.Common.Base;

namespace Dorroro.Gui.Common.UpdateManagement
{
    /// <summary>
    /// manages the updates of the master module
    /// </summary>
    public interface IUpdateManager
    {
        /// <summary>
        /// the url to the dorroro homepage
        /// </summary>
        string DorroroHomeUrl { get; }

        /// <summary>
        /// gets the actual version of DorroRo from inet
        /// </summary>
        Result<UpdateVersion> GetActualDorroroVersion();
    }
}
