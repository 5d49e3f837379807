/*
 * Defines the contract for a reader of TIA Portal projects. It exposes the file extensions it
 * supports, version and availability details, and a filter string. Run turns a project path into a
 * TiaProject and takes a cancellation token. CanRead and GetProjectType inspect a path.
 */
using System.Collections.Generic;
using System.Threading;
using Velteza.Tia.Openness.Interop.Domain.HW;
using Velteza.Tia.Openness.Interop.Domain.Network;

namespace Velteza.Tia.Openness.Interop.Interfaces
{
    public interface ITiaDataProvider
    {
        List<string> SupportedProjectExtensions { get; }
        string TiaPortalVersion { get; }
        string Filter { get; }
        string[] TiaPortalVersions { get; }
        bool TiaPortalIsAvailable { get; }
        bool IsCanceledFromTiaPortal { get; }

        Domain.TiaProject Run(string projectPath, CancellationToken cancellationToken);
        bool CanRead(string path);
        string GetProjectType(string path);
    }
}
