/*
 * Plain serializable record implementing IIoTestApiChannel: a ushort channel id and five string
 * fields for name, type, IO type, value and unit, with no logic.
 */
using System;
using Dorroro.Domain.Interfaces;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.IoTestApi
{
    [Serializable]
    public class IoTestApiChannel : IIoTestApiChannel
    {
        public ushort ChannelId { get; set; }

        public string ChannelName { get; set; }

        public string ChannelType { get; set; }

        public string IoType { get; set; }

        public string Value { get; set; }

        public string UnitName { get; set; }
    }
}
