/*
 * Serializable record of a module's slot number, name and category.
 */
using System;

namespace Dorroro.Domain.IoTestApi
{
    [Serializable]
    public class IoTestApiModule
    {
        public UInt16 Slot { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }


    }
}
