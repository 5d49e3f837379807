/*
 * Gives the home URL and a Result wrapping the current UpdateVersion.
 */
using Velteza.Common.Base;

namespace Dorroro.Gui.Common.UpdateManagement
{
    public interface IUpdateManager
    {
        string DorroroHomeUrl { get; }
        Result<UpdateVersion> GetActualDorroroVersion();
    }
}
