using System.ComponentModel;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Service to close the application.
    /// The Shutdown method is for initiating the shutdown process.
    /// It has a event property to notify objects that the shutdown is finished.
    /// </summary>
    public interface IShutdownService : INotifyPropertyChanged
    {
        /// <summary>
        /// Shutting down the application
        /// </summary>
        void Shutdown();
    }
}
