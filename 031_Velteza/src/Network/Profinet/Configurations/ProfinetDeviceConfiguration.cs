namespace Velteza.Network.Profinet.Configurations.Domain
{
    using System;

    using Velteza.Network.Controller.Builders.Domain;
    using Velteza.Network.Controller.Domain;

    /// <summary>
    /// One IO device of a controller configuration: its AR, submodules and IO data, and what the
    /// caller is told while it runs.
    /// </summary>
    public interface IProfinetDeviceConfiguration
    {
        IProfinetConfigurationDevice Device { get; }

        ProfinetDeviceActions Actions { get; }
    }

    public class ProfinetDeviceConfiguration : IProfinetDeviceConfiguration
    {
        public ProfinetDeviceConfiguration(IProfinetConfigurationDevice device)
        {
            this.Device = device;
        }

        public IProfinetConfigurationDevice Device { get; }

        public ProfinetDeviceActions Actions { get; } = new ProfinetDeviceActions();
    }

    /// <summary>
    /// Callbacks of one IO device; they run on the controller's thread.
    /// </summary>
    public class ProfinetDeviceActions
    {
        public Action<IProfinetDevice> Connected { get; set; }

        public Action<IProfinetDevice> ConnectionFailed { get; set; }

        public Action<IProfinetDevice> Disconnected { get; set; }

        /// <summary>
        /// The inputs of a cycle arrived.
        /// </summary>
        public Action<IProfinetDevice> IoDataReceived { get; set; }

        /// <summary>
        /// The outputs of a cycle were sent.
        /// </summary>
        public Action<IProfinetDevice> IoDataSent { get; set; }

        public Action<IProfinetDevice, IDeviceAlarmData> AlarmReceived { get; set; }

        /// <summary>
        /// The device's submodules differ from the configured ones.
        /// </summary>
        public Action<IProfinetDevice, IDeviceModuleDiffBlockData> ModuleDiffBlockReceived { get; set; }
    }
}
