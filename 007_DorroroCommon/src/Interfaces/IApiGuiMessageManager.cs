namespace Dorroro.Common.Interfaces
{
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using Velteza.Common.Base;

    /// <summary>
    /// API part of messaging from GUI to Dorroro.
    /// </summary>
    public interface IApiGuiMessageManager
    {
        /// <summary>
        /// Init of messaging.
        /// </summary>
        void Init();

        /// <summary>
        /// Processes message.
        /// </summary>
        /// <param name="message">Message to process.</param>
        Task<Result<IGuiResultData>> ProcessMessage(string message);
        
    }
}
