/*
 * Identifies which fieldbus a device or module targets.
 */
using System;

namespace Dorroro.Gsdml
{
    [Serializable]
    public enum FieldBusType
    {
        EthernetIP = 0,
        ModbusTCP = 1,
    }
}
