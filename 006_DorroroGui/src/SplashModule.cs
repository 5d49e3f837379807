/*
 * Shows a splash window on its own STA thread while start-up goes on elsewhere. Initialize starts
 * that thread and blocks until the window is visible. ShowSplash builds the window from the Unity
 * container on the new thread's dispatcher and then runs that dispatcher's loop. The window stays
 * open until a CloseSplashEvent is published, and is then closed on its own thread.
 * WaitForCreation is the only state the two threads share.
 */
using System.Threading;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using Dorroro.Gui.ViewModels;
using Dorroro.Gui.Views;
using Prism.Events;
using Prism.Modularity;
using Velteza.UI.Common.Events;
using Velteza.UI.Common.Interfaces;

namespace Dorroro.Gui
{
    public partial class SplashModule : ISplash, IModule
    {
        public SplashModule(IEventAggregator eventAggregator, IUnityContainer container)
        {
            EventAggregator = eventAggregator;
            Container = container;
        }

        private IEventAggregator EventAggregator { get; }

        private AutoResetEvent WaitForCreation { get; set; }

        private IUnityContainer Container { get; }

        public void Initialize()
        {
            WaitForCreation = new AutoResetEvent(false);
            // IsBackground lets the process exit even while the splash dispatcher loop is still
            // running.
            var splashThread = new Thread(ShowSplash)
                               {
                                   Name = "Splash Thread",
                                   IsBackground = true
                               };
            // WPF windows need an STA thread, and the apartment must be set before Start.
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.Start();
            // Blocks the caller until ShowSplash signals; the AutoResetEvent resets itself after
            // this single release.
            WaitForCreation.WaitOne();
        }

        private void ShowSplash()
        {
            // BeginInvoke only queues this work; it runs once Dispatcher.Run below starts pumping
            // this thread's queue.
            Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(() =>
                                                                       {
                                                                           Container.RegisterType<SplashViewModel,
                                                                                   SplashViewModel>();
                                                                           Container.RegisterType<Splash, Splash>();
                                                                           var splash = Container.Resolve<Splash>();
                                                                           // PublisherThread runs the handler on whichever
                                                                           // thread publishes, so Close is marshalled to the
                                                                           // splash's dispatcher; the final true keeps the
                                                                           // subscription strongly referenced.
                                                                           EventAggregator.GetEvent<CloseSplashEvent>()
                                                                                          .Subscribe(_ =>
                                                                                                     {
                                                                                                         splash.Dispatcher
                                                                                                               .BeginInvoke(
                                                                                                                   new System
                                                                                                                       .Action(splash
                                                                                                                           .Close));
                                                                                                     },
                                                                                                     ThreadOption.PublisherThread,
                                                                                                     true);
                                                                           splash.Show();
                                                                           // Set only after Show, so Initialize cannot return
                                                                           // before the window exists.
                                                                           WaitForCreation.Set();
                                                                       }));

            // Pumps messages for the splash and blocks this thread until its dispatcher shuts
            // down.
            Dispatcher.Run();
        }
    }
}
