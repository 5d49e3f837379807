namespace Velteza.Network.Controller.Domain
{
    using System.Collections.Generic;
    using System.Linq;

    using Velteza.Network.Profinet.Configurations;
    using Velteza.Network.Profinet.Managers;

    /// <summary>
    /// A PROFINET IO controller on the selected packet device: it connects to the configured IO
    /// devices, exchanges their IO data cycle by cycle and passes on their alarms.
    /// </summary>
    public interface IProfinetController
    {
        IList<IProfinetDevice> Devices { get; }

        /// <summary>
        /// Takes the configuration; a running connection is released first.
        /// </summary>
        void Init(IProfinetControllerConfiguration configuration);

        /// <summary>
        /// Connects to every configured device; each reports Connected or ConnectionFailed.
        /// </summary>
        void Connect();

        /// <summary>
        /// Stops the cycles and releases the ARs.
        /// </summary>
        void Disconnect();
    }

    public class ProfinetController : IProfinetController
    {
        private readonly IProfinetManager profinetManager;
        private List<ProfinetDevice> devices = new List<ProfinetDevice>();

        public ProfinetController(IProfinetManager profinetManager)
        {
            this.profinetManager = profinetManager;
        }

        public IList<IProfinetDevice> Devices => this.devices.Cast<IProfinetDevice>().ToList();

        public void Init(IProfinetControllerConfiguration configuration)
        {
            this.Disconnect();
            this.devices = configuration.Devices.Select(p => new ProfinetDevice(p, this.profinetManager.Setup)).ToList();
        }

        public void Connect()
        {
            foreach (var device in this.devices)
            {
                device.Start();
            }
        }

        public void Disconnect()
        {
            foreach (var device in this.devices)
            {
                device.Stop();
            }
        }
    }
}
