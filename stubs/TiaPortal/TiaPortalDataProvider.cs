// Stand-in for the TIA Portal: instead of opening a project in the running engineering program
// through its Openness interface, it reads a project file that holds the project as XML (root
// element "Project", as TiaProject serializes) and, when a folder of the project's name lies
// beside it, the PNIO planning files exported into that folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Velteza.Services.IO;
using Velteza.Services.Xml;
using Velteza.Tia.Openness.Interop.Domain;
using Velteza.Tia.Openness.Interop.Exceptions;
using Velteza.Tia.Openness.Interop.Interfaces;
using Velteza.Tia.Openness.Interop.Services;

namespace TiaPortal
{
    /// <summary>
    /// Project data provider standing in for TIA Portal V14; register it with the
    /// TiaDataProviderManager.
    /// </summary>
    public class TiaPortalDataProvider : ITiaDataProvider
    {
        public List<string> SupportedProjectExtensions { get; } = new List<string> { ".ap14" };

        public string TiaPortalVersion => "V14";

        public string Filter => FilterService.CreateFilter("TIA Portal V14 Project", SupportedProjectExtensions.ToArray());

        public string[] TiaPortalVersions => new[] { TiaPortalVersion };

        /// <summary>
        /// The stand-in runs in the process, so it is always there.
        /// </summary>
        public bool TiaPortalIsAvailable => true;

        /// <summary>
        /// Set when the last Run was stopped through its token.
        /// </summary>
        public bool IsCanceledFromTiaPortal { get; private set; }

        /// <summary>
        /// Opens the project; a missing or unreadable file throws OpenTiaProjectException. A
        /// canceled token gives null.
        /// </summary>
        public TiaProject Run(string projectPath, CancellationToken cancellationToken)
        {
            IsCanceledFromTiaPortal = false;
            if (!File.Exists(projectPath))
            {
                throw new OpenTiaProjectException($"Project '{projectPath}' not found.");
            }

            var result = XmlService.Deserialize<TiaProject>(projectPath);
            if (result.IsFailure || result.Value == null)
            {
                throw new OpenTiaProjectException(result.ErrorMessage);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                IsCanceledFromTiaPortal = true;
                return null;
            }

            var project = result.Value;
            LinkParents(project);

            var pnioDir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(projectPath)), Path.GetFileNameWithoutExtension(projectPath));
            if (!project.IoData.Any() && Directory.Exists(pnioDir))
            {
                project.IoData.AddRange(new TiaPnioReader(new PnioFilesReader(), pnioDir).ReadIoData(project));
            }

            return project;
        }

        public bool CanRead(string path)
        {
            var ext = Path.GetExtension(path ?? string.Empty);
            return SupportedProjectExtensions.Any(e => string.Equals(e, ext, System.StringComparison.OrdinalIgnoreCase));
        }

        public string GetProjectType(string path)
        {
            return CanRead(path) ? $"TIA Portal {TiaPortalVersion}" : string.Empty;
        }

        /// <summary>
        /// Sets the parents in the hardware tree, which the XML does not carry.
        /// </summary>
        private static void LinkParents(TiaProject project)
        {
            foreach (var device in project.Devices)
            {
                foreach (var rack in device.Racks)
                {
                    rack.Parent = device;
                    foreach (var module in rack.Modules)
                    {
                        module.Parent = rack;
                        foreach (var tiaInterface in module.Interfaces)
                        {
                            tiaInterface.Parent = module;
                            tiaInterface.Ports.ForEach(p => p.Parent = tiaInterface);
                        }
                    }
                }
            }
        }
    }
}
