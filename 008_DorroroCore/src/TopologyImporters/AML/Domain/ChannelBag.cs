namespace Dorroro.Core.TopologyImporters.AML.Domain
{
    using Dorroro.Domain;

    /// <summary>
    /// A converted channel with the ID of the device item it belongs to.
    /// </summary>
    internal class ChannelBag
    {
        public ChannelBag(string moduleId, Channel channel)
        {
            ModuleId = moduleId;
            Channel = channel;
        }

        public string ModuleId { get; }

        public Channel Channel { get; }
    }
}
