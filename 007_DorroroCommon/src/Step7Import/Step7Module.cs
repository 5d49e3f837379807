/*
 * Describes a module in a slot with its submodules; only the submodule list is created by the
 * constructor, so the string members stay null until assigned.
 */
using System.Collections.Generic;

namespace Dorroro.Common.Step7Import
{
    public class Step7Module
    {
        public Step7Module()
        {
            Submodules = new List<Step7Submodule>();
        }

        public string Id { get; set; }

        public uint ModuleIdentNumber { get; set; }

        public string OrderNumber { get; set; }

        public ushort Slot { get; set; }

        public IList<Step7Submodule> Submodules { get; set; }

        public string HardwareVersion { get; set; }

        public string SoftwareVersion { get; set; }
    }
}
