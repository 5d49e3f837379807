using Dorroro.Core.Properties;
using Dorroro.Gui.Common.Events;
using Prism.Events;
using Prism.Ioc;

namespace Dorroro.Core.Initialization
{
    /// <summary>
    /// Start-up of the core: keeps the container the program starts with and tells the splash
    /// screen what the core is loading.
    /// </summary>
    public class DorroroManager
    {
        private static readonly DorroroManager instance = new DorroroManager();

        private DorroroManager()
        {
        }

        public static DorroroManager Instance => instance;

        /// <summary>
        /// The bootstrapper's container; null when the core runs without one (NetScanner).
        /// </summary>
        public IContainerProvider ContainerProvider { get; private set; }

        public void InitInfrastructure(IContainerProvider containerProvider)
        {
            ContainerProvider = containerProvider;
        }

        /// <summary>
        /// Announces the loading of the core components on the splash screen; without the
        /// bootstrapper's container there is no splash screen to tell.
        /// </summary>
        public void InitDorroro()
        {
            ContainerProvider?.Resolve<IEventAggregator>().GetEvent<SplashStatusEvent>().Publish(Resources.Msg_DorroroCore_Initialization_DorroroManager_LoadingComponents);
        }
    }
}
