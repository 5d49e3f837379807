/*
 * A new MultiFieldbus starts with NoSupport as its shared-device type and two FieldBus entries,
 * EthernetIP then ModbusTCP, each with the empty lists its constructor creates.
 */
using System;
using System.Collections.Generic;

namespace Dorroro.Gsdml
{
    [Serializable]
    public class MultiFieldbus
    {
        public List<FieldBus> FieldBusses { get; set; }

        public TypeOfMultiFieldbusSharedDevice TypeOfMultiFieldbusSharedDevice { get; set; }

        public MultiFieldbus()
        {
            this.TypeOfMultiFieldbusSharedDevice = TypeOfMultiFieldbusSharedDevice.NoSupport;

            this.FieldBusses = new List<FieldBus>();
            this.FieldBusses.Add(new FieldBus { Type = FieldBusType.EthernetIP });
            this.FieldBusses.Add(new FieldBus { Type = FieldBusType.ModbusTCP });
        }
    }
}
