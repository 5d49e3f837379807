/*
 * Registers the IoChecker services as singletons in the shared Prism container when an IoCheckCore
 * is constructed, then resolves three of them at once. The core loggers and managers are
 * registered unconditionally. The message box, dialog, module settings and event aggregator are
 * registered only when no registration exists yet. All registrations come before the resolve
 * calls, because a singleton resolved earlier would be built without services registered after it.
 */
namespace Dorroro.IoCheckerApplication
{
    using Prism.Events;
    using Prism.Ioc;
    using Dorroro.Common.Interfaces;
    using Dorroro.EventLogging;
    using Dorroro.IoCheckerApplication.FAddressAssignment;
    using Dorroro.IoCheckerApplication.IoTestManagers;
    using ModulesInterop;
    using Velteza.Common.Interfaces;
    using Velteza.Core.S7Dos;
    using Velteza.UI.Common.Services;
    using Dorroro.Gui.Common.Services;

    /// <summary>
    /// This class use for registering and resolving internals of IoChecker.
    /// </summary>
    public class IoCheckCore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IoCheckCore" /> class.
        /// </summary>
        public IoCheckCore()
        {
            // Relies on ContainerLocator.Container having been set by the host before this
            // constructor runs; every registration and resolve below goes through this one
            // container.
            var container = ContainerLocator.Container;

            // Get the DI container registry.
            var registry = container.Resolve<IContainerRegistry>();

            // Registering Singleton classes.
            registry.RegisterSingleton<IEventLogger, EventLogger>();
            registry.RegisterSingleton<IAlarmLogger, AlarmLogger>();
            registry.RegisterSingleton<IIoCheckerStateManager, IoCheckerStateManager>();
            registry.RegisterSingleton<IIoCheckDataManager, IoCheckDataManager>();
            registry.RegisterSingleton<IIoTestPgPcUtilities, IoTestPgPcUtilities>();
            // Registered by its closed generic type, so it resolves only as
            // IPgPcChecker<IIoTestPgPcUtilities>.
            registry.RegisterSingleton<IPgPcChecker<IIoTestPgPcUtilities>, PgPcChecker<IIoTestPgPcUtilities>>();
            registry.RegisterSingleton<IIoCheckOmsManager, IoCheckOmsManager>();
            registry.RegisterSingleton<IIoCheckIocManager, IoCheckIocManager>();
            registry.RegisterSingleton<IIoCheckManager, IoCheckManager>();
            registry.RegisterSingleton<IFAddressAssignmentManager, FAddressAssignmentManager>();
            registry.RegisterSingleton<IIoTestMessagesManager, IoTestMessagesManager>();
            registry.RegisterSingleton<IIoTestApiManager, IoTestApiManager>();

            // Registered only when absent, so an implementation supplied earlier by the host is
            // not replaced.
            if (!registry.IsRegistered(typeof(IMessageBoxService)))
            {
                registry.RegisterSingleton<IMessageBoxService, MessageBoxService>();
            }

            if (!registry.IsRegistered(typeof(IDialogService)))
            {
                registry.RegisterSingleton<IDialogService, DialogService>();
            }

            if (!registry.IsRegistered(typeof(IIoTestModuleSettings)))
            {
                registry.RegisterSingleton<IIoTestModuleSettings, IoTestModuleSettings>();
            }

            // Registering EventAggregator
            if (!registry.IsRegistered(typeof(IEventAggregator)))
            {
                registry.RegisterSingleton<IEventAggregator, EventAggregator>();
            }

            // Restoring of persistence data.
            container.Resolve<IFAddressAssignmentManager>();
            // Each Resolve builds its singleton now instead of on first use; the returned instance
            // is discarded because the container keeps it for later callers.
            container.Resolve<IIoTestMessagesManager>();
            container.Resolve<IIoTestApiManager>();
        }
    }
}
