using System.Windows.Threading;

namespace Dorroro.Gui.Common.DispatcherManagement
{
    /// <summary>
    /// Provides an uniform way to access the UI dispatcher from viewmodels or views.
    /// </summary>
    public static class DispatcherProvider
    {
        /// <summary>
        /// UI dispatcher
        /// </summary>
        private static Dispatcher uiDispatcher;

        /// <summary>
        /// Sets the ui dispatcher.
        /// </summary>
        /// <param name="dispatcher"></param>
        public static void SetUiDispatcher(Dispatcher dispatcher)
        {
            // Each call replaces the stored dispatcher, so the last call wins.
            uiDispatcher = dispatcher;
        }

        /// <summary>
        /// Gets the ui dispatcher.
        /// </summary>
        public static Dispatcher GetUiDispatcher()
        {
            // Returns null until SetUiDispatcher has been called, so callers must run after that
            // setup.
            return uiDispatcher;
        }


    }
}
