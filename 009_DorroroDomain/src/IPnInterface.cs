namespace Dorroro.Domain
{
    using System.ComponentModel;

    using Dorroro.Domain.Interfaces;

    using Velteza.Common;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// A PROFINET interface of a device, wired or wireless, with its own ports.
    /// </summary>
    public interface IPnInterface : INotifyPropertyChanged, ISearchable, IPnInterfaceBase, IScannerPnInterfaceBase, IScannerInterface
    {
        bool IsCommunicationPossible { get; }

        string Identifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is wireless.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is wireless; otherwise, <c>false</c>.
        /// </value>
        bool IsWireless { get; set; }

        /// <summary>
        /// Gets or sets the SSID of the network this interface is connected to.
        /// </summary>
        /// <value>The SSID.</value>
        string Ssid { get; set; }

        bool IsConnected { get; }

        bool IsSwitchInterface { get; set; }

        SerializableCollection<IPort> PortList { get; set; }

        /// <summary>
        /// Hooks the interface to changes in its port list.
        /// </summary>
        void AddPortChangedHandler();
    }
}
