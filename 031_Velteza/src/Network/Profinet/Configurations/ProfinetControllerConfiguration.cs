namespace Velteza.Network.Profinet.Configurations
{
    using System.Collections.Generic;

    using Velteza.Network.Profinet.Configurations.Domain;

    /// <summary>
    /// What an IO controller is started with: the IO devices it connects to.
    /// </summary>
    public interface IProfinetControllerConfiguration
    {
        IList<IProfinetDeviceConfiguration> Devices { get; }
    }

    public class ProfinetControllerConfiguration : IProfinetControllerConfiguration
    {
        public IList<IProfinetDeviceConfiguration> Devices { get; } = new List<IProfinetDeviceConfiguration>();
    }
}
