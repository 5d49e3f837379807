/*
 * Plain serializable record implementing IIoTestApiDiagnostics: channel id and slot numbers,
 * module name, description, details, code text, a timestamp and an alarm flag, with no logic.
 */
using System;
using Dorroro.Domain.Interfaces;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.IoTestApi
{
    [Serializable]
public class IoTestApiDiagnostics : IIoTestApiDiagnostics
    {
        public ushort ChannelId { get; set; }

        public ushort Slot { get; set; }

        public string ModuleName { get; set; }

        public string Description { get; set; }

        public string Details { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Code { get; set; }

        public bool IsAlarm { get; set; }
    }
}
