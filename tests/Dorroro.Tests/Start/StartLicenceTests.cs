using System;
using System.Collections.Generic;
using Dorroro.Common.Interfaces;
using Dorroro.Core;
using Dorroro.Core.LicenseManagement;
using Dorroro.Gui;
using Microsoft.Practices.Unity;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using Velteza.Common;
using Velteza.Common.Interfaces;
using Velteza.Services.Licensing;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The licence at the start: the bootstrapper shows the licence page after every module has
    /// started; the licence manager it registers, over the ALM stand-in, neither finds nor grants the
    /// professional licence, trial included; the core's PG/PC check finds no driver and installs no
    /// registry key.
    /// </summary>
    public class StartLicenceTests
    {
        /// <summary>
        /// This lets the test supply the container and run only module initialization.
        /// </summary>
        private class StartBootstrapper : Bootstrapper
        {
            public void InitializeModules(IUnityContainer container)
            {
                Container = container;
                InitializeModules();
            }
        }

        /// <summary>
        /// Records each navigation as "region/source". Every overload funnels into the string
        /// overload, so the order of calls is kept.
        /// </summary>
        private class RegionManagerLog : IRegionManager
        {
            public List<string> Navigations { get; } = new List<string>();

            public IRegionCollection Regions { get; } = new RegionCollection();

            public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;

            public void RequestNavigate(string regionName, string source) => Navigations.Add(regionName + "/" + source);

            public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback) => RequestNavigate(regionName, source);

            public void RequestNavigate(string regionName, Uri source) => RequestNavigate(regionName, source.OriginalString);

            public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters) => RequestNavigate(regionName, source.OriginalString);
        }

        /// <summary>
        /// A module that opens its own workspace when it starts.
        /// </summary>
        public class WorkspaceModule : IModule
        {
            private readonly IRegionManager regionManager;

            public WorkspaceModule(IRegionManager regionManager)
            {
                this.regionManager = regionManager;
            }

            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
            }

            public void OnInitialized(IContainerProvider containerProvider) => regionManager.RequestNavigate("WorkspaceRegion", "TopologyWorkspace");
        }

        [Fact]
        public void LicencePageComesAfterTheModulesOwnWorkspaces()
        {
            var container = new UnityContainer();
            new UnityContainerExtension(container);
            var regionManager = new RegionManagerLog();
            container.RegisterInstance<IRegionManager>(regionManager);
            // The catalog holds one module that navigates to its own workspace when initialized.
            container.RegisterInstance<IModuleCatalog>(new ModuleCatalog().AddModule(typeof(WorkspaceModule)));
            container.RegisterType<IModuleManager, ModuleManager>();

            new StartBootstrapper().InitializeModules(container);

            // The licence page must come after every module's own workspace, so the module's
            // navigation is listed first.
            Assert.Equal(new[] { "WorkspaceRegion/TopologyWorkspace", "WorkspaceRegion/DorroroLicenseWorkspace" }, regionManager.Navigations);
        }

        [Fact]
        public void CorePgPcCheckFindsNoDriverAndInstallsNoRegistryKey()
        {
            // Constructing the core registers its services in ContainerLocator.Container, which
            // the next line resolves from.
            new DorroroCore(null, null);
            var pgPcChecker = ContainerLocator.Container.Resolve<IPgPcChecker<ICentralIoPgPcUtilities>>();

            Assert.True(pgPcChecker.IsCorrectPgPcAvailable().IsFailure);
            // Without a driver, the registry key is not installed either.
            Assert.True(pgPcChecker.InstallPGPCRegKey(string.Empty).IsFailure);
        }

        [Fact]
        public void ProfessionalLicenceIsNeitherFoundNorGranted()
        {
            var licenseManager = new DorroroLicenseManager().DorroroProfessionalLicenseManager;
            var version = new ApplicationVersion(new Version(1, 0, 0, 0));

            Assert.True(licenseManager.PeekLicense(version).IsFailure);
            // Both the trial request and the full request must fail.
            Assert.True(licenseManager.GrantAccess(version, LicenseFlags.TrialVersion).IsFailure);
            Assert.True(licenseManager.GrantAccess(version, LicenseFlags.None).IsFailure);
            Assert.False(licenseManager.IsTrial || licenseManager.IsDemo || licenseManager.IsLimited);
            // A failed lookup leaves a non-zero error code.
            Assert.NotEqual(0, licenseManager.ErrorCode);
        }
    }
}
