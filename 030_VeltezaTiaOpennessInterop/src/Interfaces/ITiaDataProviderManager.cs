using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velteza.Common.Base;
using Velteza.Tia.Openness.Interop.Domain;

namespace Velteza.Tia.Openness.Interop.Interfaces
{
    /// <summary>
    /// Defines the contract for a manager that takes ITiaDataProvider instances through Register.
    /// Import and ImportAsync return Result&lt;TiaProject&gt;, where a provider's Run returns
    /// TiaProject directly.
    /// </summary>
    public interface ITiaDataProviderManager
    {
        List<string> SupportedExtensions { get; }
        List<string> SupportedTiaPortals { get; }
        bool IsTiaPortalPresented { get; }
        string Filter { get; }

        void Register(ITiaDataProvider tiaProjectReader);
        Result<TiaProject> Import(string projectPath, CancellationToken cancellationToken);
        Task<Result<TiaProject>> ImportAsync(string projectPath, CancellationToken cancellationToken);
        bool CanRead(string path);
        string GetProjectType(string path);
    }
}
