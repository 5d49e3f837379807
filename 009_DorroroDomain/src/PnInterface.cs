namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Xml.Serialization;

    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// A PROFINET interface of a device, wired or wireless, with its own ports.
    /// </summary>
    [Serializable]
    public class PnInterface : PnInterfaceBase, IPnInterface
    {
        /// <summary>
        /// Never null: the constructor starts it empty and the PortList setter turns null into an
        /// empty collection.
        /// </summary>
        private SerializableCollection<IPort> portList;
        private bool portHandlerAdded;

        public PnInterface()
        {
            this.portList = new SerializableCollection<IPort>();
            this.Identifier = string.Empty;
            this.Ssid = string.Empty;
        }

        public string Identifier { get; set; }

        public bool IsWireless { get; set; }

        public string Ssid { get; set; }

        public bool IsSwitchInterface { get; set; }

        /// <summary>
        /// An interface is connected when one of its ports has a neighbour.
        /// </summary>
        [XmlIgnore]
        public bool IsConnected => this.PortList.Any(p => p.HasNeighbor);

        public SerializableCollection<IPort> PortList
        {
            get
            {
                return this.portList;
            }

            set
            {
                // The handler belongs to the old list, so it is unhooked there. The new list
                // raises nothing here until AddPortChangedHandler is called again.
                if (this.portHandlerAdded && this.portList != null)
                {
                    this.portList.CollectionChanged -= this.PortList_CollectionChanged;
                    this.portHandlerAdded = false;
                }

                this.portList = value ?? new SerializableCollection<IPort>();
                this.OnPropertyChanged();
            }
        }

        protected override IEnumerable<IPort> Ports => this.PortList;

        public override void AddPort(IScannerPort port)
        {
            // Ports that are not IPort are ignored, and the same instance is added only once.
            var domainPort = port as IPort;
            if (domainPort != null && !this.PortList.Contains(domainPort))
            {
                this.PortList.Add(domainPort);
            }
        }

        /// <summary>
        /// Hooks the interface to changes in its port list, once.
        /// </summary>
        public void AddPortChangedHandler()
        {
            // The flag keeps the handler from being attached twice, which would raise every
            // notification twice.
            if (!this.portHandlerAdded)
            {
                this.PortList.CollectionChanged += this.PortList_CollectionChanged;
                this.portHandlerAdded = true;
            }
        }

        private void PortList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // IsConnected is derived from the ports, so it is raised with the list. A port gaining
            // a neighbour does not raise CollectionChanged; only adding, removing or replacing
            // items does.
            this.OnPropertyChanged(nameof(this.PortList));
            this.OnPropertyChanged(nameof(this.IsConnected));
        }
    }
}
