using Dorroro.Common.Interfaces;
using Dorroro.Core.Gsdml;
using Dorroro.Core.OptionsManagerV2;
using Dorroro.Core.Properties;
using Dorroro.Gui.Common.Events;
using Dorroro.Utilities;
using Prism.Events;
using Prism.Ioc;
using Velteza.Common.Interfaces;
using Velteza.Services.Localization;
using Velteza.Services.Options;

namespace Dorroro.Core.Initialization
{
    /// <summary>
    /// Start-up of the core: keeps the container the program starts with and puts the options and
    /// the components the core managers are built from into it, telling the splash screen about it.
    /// Without a bootstrapper (NetScanner, the interop) the core's own container gets them here.
    /// </summary>
    public class DorroroManager
    {
        private static readonly DorroroManager instance = new DorroroManager();

        private DorroroManager()
        {
        }

        public static DorroroManager Instance => instance;

        /// <summary>
        /// The bootstrapper's container; null when the core runs without one.
        /// </summary>
        public IContainerProvider ContainerProvider { get; private set; }

        public void InitInfrastructure(IContainerProvider containerProvider)
        {
            ContainerProvider = containerProvider;
        }

        /// <summary>
        /// Registers what the bootstrapper has not: the options (loaded, with their defaults), the
        /// event aggregator, the language manager, the capture and device indication managers, and the
        /// GSDML managers.
        /// </summary>
        public void InitDorroro()
        {
            var container = ContainerProvider ?? ContainerLocator.Container;
            var registry = (IContainerRegistry)container;

            PublishStatus(registry, container, Resources.Msg_DorroroCore_Initialization_DorroroManager_LoadingOptions);
            if (!registry.IsRegistered(typeof(Velteza.Services.Interfaces.IOptionsManagerV2)))
            {
                var optionsManager = new OptionsManager(DorroroPath.AppDataSubDirectory);
                optionsManager.LoadOptions();
                OptionManagerDefaultSettings.LoadDefaultSettings(optionsManager);
                registry.RegisterInstance(typeof(Velteza.Services.Interfaces.IOptionsManagerV2), optionsManager);
                registry.RegisterInstance(typeof(IOptionsManagerV2), optionsManager);
            }

            PublishStatus(registry, container, Resources.Msg_DorroroCore_Initialization_DorroroManager_LoadingComponents);
            if (!registry.IsRegistered(typeof(IEventAggregator)))
            {
                registry.RegisterInstance(typeof(IEventAggregator), new EventAggregator());
            }

            if (!registry.IsRegistered(typeof(ILanguageManager)))
            {
                registry.RegisterInstance(typeof(ILanguageManager), LanguageManager.Instance);
            }

            registry.RegisterSingleton(typeof(IGsdmlManager), typeof(GsdmlManager));
            registry.RegisterSingleton(typeof(IGsdmlValueItemRangeManager), typeof(GsdmlValueItemRangeManager));
            if (!registry.IsRegistered(typeof(ICaptureManager)))
            {
                registry.RegisterSingleton(typeof(ICaptureManager), typeof(CaptureManager));
            }

            if (!registry.IsRegistered(typeof(IDeviceIndicationManager)))
            {
                registry.RegisterSingleton(typeof(IDeviceIndicationManager), typeof(CommunicationManager.DeviceIndicationManager));
            }
        }

        /// <summary>
        /// Only the bootstrapper's start has a splash screen, which listens on its event aggregator.
        /// </summary>
        private static void PublishStatus(IContainerRegistry registry, IContainerProvider container, string status)
        {
            if (registry.IsRegistered(typeof(IEventAggregator)))
            {
                container.Resolve<IEventAggregator>().GetEvent<SplashStatusEvent>().Publish(status);
            }
        }
    }
}
