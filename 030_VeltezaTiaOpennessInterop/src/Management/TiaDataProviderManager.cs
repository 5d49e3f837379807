/*
 * Keeps a registry of TIA data providers and sends each project import to one of them by file
 * extension. Register adds a provider once and merges its extensions and portal versions into the
 * public lists without duplicates. Import picks the first registered provider that reports the
 * portal as available and supports the extension. It runs that provider with a limited retry and
 * turns the outcome or the exception into a Result. ImportAsync runs the same logic on the thread
 * pool.
 */
using Velteza.Tia.Openness.Interop.Exceptions;
using Velteza.Tia.Openness.Interop.Interfaces;
using Velteza.Common.Base;
using Velteza.Services.IO;
using Velteza.Services.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velteza.Tia.Openness.Interop.Domain;
using Velteza.Tia.Openness.Interop.Properties;

namespace Velteza.Tia.Openness.Interop.Management
{
    public class TiaDataProviderManager : ITiaDataProviderManager
    {
        /// <summary>
        /// Held in registration order, which decides which provider wins when several match.
        /// </summary>
        private readonly ICollection<ITiaDataProvider> dataProviders;

        public TiaDataProviderManager()
        {
            dataProviders = new List<ITiaDataProvider>();
            SupportedTiaPortals = new List<string>();
            SupportedExtensions = new List<string>();
        }

        public List<string> SupportedExtensions { get; private set; }

        public List<string> SupportedTiaPortals { get; private set; }

        public bool IsTiaPortalPresented => dataProviders.Any(dp => dp.TiaPortalIsAvailable);

        public string Filter => FilterService.CreateFilter("TIA Portal Project", ".ap*");
        
        public void Register(ITiaDataProvider dataProvider)
        {
            // Registering the same provider again is ignored, so the extension and version lists
            // are not touched a second time.
            if (dataProviders.Contains(dataProvider)) return;
            dataProviders.Add(dataProvider);
            AddExtensions(dataProvider.SupportedProjectExtensions);
            AddTiaVersion(dataProvider.TiaPortalVersions);
        }

        public Result<TiaProject> Import(string projectPath, CancellationToken cancellationToken)
        {
            var ext = Path.GetExtension(projectPath);
            // Path.GetExtension keeps the leading dot, e.g. "Plant.ap16" gives ".ap16", and the
            // lookup compares it exactly against each provider's list.
            var dataProvider = SelectDataProvider(ext);
            if (dataProvider == null)
            {
                return Result.Fail<TiaProject>(Resources.TiaOpenness_Interop_TiaDataProviderManager_ErrorMsg01);
            }

            TiaProject tiaProject = null;
            var stop = false;
            var errorMsg = string.Empty;
            var isError = false;
            // At most two attempts are made. Only a FileNotFoundException leaves stop false and,
            // after a 100 ms pause, tries again; every other exception ends the loop at once. If
            // both attempts hit a missing file, the message from the second one is returned.
            for (var tryCount = 1; tryCount < 3; tryCount++)
            {
                if (stop) break;
                try
                {
                    tiaProject = dataProvider.Run(projectPath, cancellationToken);
                    stop = true;
                    // Clears the flag set by a failed first attempt, so a successful retry is not
                    // reported as an error.
                    isError = false;
                }
                catch (FileNotFoundException fileNotFoundException)
                {
                    Logger.Debug(fileNotFoundException, TiaLogCaller.Name);
                    Thread.Sleep(100);
                    errorMsg = string.Format(Resources.TiaOpenness_Interop_TiaDataProviderManager_ErrorMsg06, fileNotFoundException.Message);
                    isError = true;
                }
                catch (GetTiaPortalProcessException getTiaException)
                {
                    Logger.Debug(getTiaException, TiaLogCaller.Name);
                    Logger.Info(getTiaException.Message, TiaLogCaller.Name);
                    errorMsg = string.Format(Resources.TiaOpenness_Interop_TiaDataProviderManager_ErrorMsg05, getTiaException.Message);
                    stop = true;
                    isError = true;
                }
                catch (OpenTiaProjectException openTiaException)
                {
                    Logger.Debug(openTiaException, TiaLogCaller.Name);
                    Logger.Info(openTiaException.Message, TiaLogCaller.Name);
                    errorMsg = string.Format(Resources.TiaOpenness_Interop_TiaDataProviderManager_ErrorMsg03, openTiaException.Message);
                    stop = true;
                    isError = true;
                }
                catch (Exception e)
                {
                    Logger.Debug(e, TiaLogCaller.Name);
                    Logger.Info(e.Message, TiaLogCaller.Name);
                    errorMsg = string.Format(Resources.TiaOpenness_Interop_TiaDataProviderManager_ErrorMsg04, e.Message);
                    stop = true;
                    isError = true;
                }
            }

            if (isError) return Result.Fail<TiaProject>(errorMsg);

            // Run returned without throwing but produced nothing; the provider's
            // IsCanceledFromTiaPortal flag picks between the cancelled message and the generic
            // failure.
            if (tiaProject == null)
            {
                return dataProvider.IsCanceledFromTiaPortal ? Result.Fail<TiaProject>(Resources.TiaOpenness_Interop_TiaDataProviderManager_ErrorMsg07) : Result.Fail<TiaProject>(Resources.TiaOpenness_Interop_TiaDataProviderManager_ErrorMsg02);
            }

            return Result.Ok(tiaProject);
        }

        public async Task<Result<TiaProject>> ImportAsync(string projectPath, CancellationToken cancellationToken)
        {
            // Import does not check the token itself: it is seen by Task.Run before the work
            // starts and by the provider inside Run, and a token cancelled beforehand yields a
            // cancelled task rather than a Result.
            return await Task.Run(() => Import(projectPath, cancellationToken), cancellationToken);
        }

        public bool CanRead(string path)
        {
            return dataProviders.Any(p => p.CanRead(path));
        }

        public string GetProjectType(string path)
        {
            // Uses the first provider that can read the path, unlike Import, which also requires
            // the portal to be available; returns an empty string when no provider can.
            var dataProvider = dataProviders.FirstOrDefault(p => p.CanRead(path));
            return dataProvider != null ? dataProvider.GetProjectType(path) : string.Empty;
        }

        private ITiaDataProvider SelectDataProvider(string ext)
        {
            return dataProviders.FirstOrDefault(d => d.TiaPortalIsAvailable && d.SupportedProjectExtensions.Contains(ext));
        }

        private void AddTiaVersion(string[] tiaPortalVersions)
        {
            foreach (var tiaPortalVersion in tiaPortalVersions.Where(tiaPortalVersion => !SupportedTiaPortals.Contains(tiaPortalVersion)))
            {
                SupportedTiaPortals.Add(tiaPortalVersion);
            }
        }

        private void AddExtensions(List<string> supportedProjectExtensions)
        {
            foreach (var ext in supportedProjectExtensions)
            {
                if (!SupportedExtensions.Contains(ext)) SupportedExtensions.Add(ext);
            }
        }
    }
}
