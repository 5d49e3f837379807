using Prism.Ioc;
using Prism.Modularity;

namespace Dorroro.Gui
{
    /// <summary>
    /// The Prism module calls: the splash registers its view and view model itself, on its own
    /// thread, and shows them when initialized.
    /// </summary>
    public partial class SplashModule
    {
        void IModule.RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        void IModule.OnInitialized(IContainerProvider containerProvider)
        {
            Initialize();
        }
    }
}
