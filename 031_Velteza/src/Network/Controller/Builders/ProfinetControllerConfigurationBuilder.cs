namespace Velteza.Network.Controller.Builders
{
    using Velteza.Network.Controller.Builders.Domain;
    using Velteza.Network.Profinet.Configurations;
    using Velteza.Network.Profinet.Configurations.Domain;

    /// <summary>
    /// Builds the controller configuration of the configured IO devices.
    /// </summary>
    public class ProfinetControllerConfigurationBuilder
    {
        private readonly IProfinetConfigurationController configuration;

        public ProfinetControllerConfigurationBuilder(IProfinetConfigurationController configuration)
        {
            this.configuration = configuration;
        }

        public IProfinetControllerConfiguration Build()
        {
            var result = new ProfinetControllerConfiguration();
            foreach (var device in this.configuration.Devices)
            {
                result.Devices.Add(new ProfinetDeviceConfiguration(device));
            }

            return result;
        }
    }
}
