// Stand-in for the TIA Portal's CAx access: instead of having the engineering program open the
// project and hand over its hardware, it opens the project file through the TIA Portal stand-in.
using System;
using System.Threading;
using TiaPortal;
using Velteza.Common.Base;
using Velteza.Tia.Openness.Interop.Domain;
using Velteza.Tia.Openness.Interop.Exceptions;

namespace Velteza.Tia.CAx.DataProvider
{
    /// <summary>
    /// Reads the hardware of a TIA Portal project.
    /// </summary>
    public class TiaCAxProjectDataProvider
    {
        /// <summary>
        /// The project at <paramref name="path"/>; a project that cannot be opened gives a failed
        /// result with the reason. <paramref name="setMessage"/> is told what is being done.
        /// </summary>
        public Result<TiaProject> Get(string path, Action<string> setMessage, Action cancelConversion)
        {
            setMessage("Opening TIA Portal project " + path);
            try
            {
                return Result.Ok(new TiaPortalDataProvider().Run(path, CancellationToken.None));
            }
            catch (OpenTiaProjectException ex)
            {
                return Result.Fail<TiaProject>(ex.Message);
            }
        }
    }
}
