using Sinetplan.Domain.Interfaces;
using Dorroro.Domain;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    ///     Shortcut for interface
    /// </summary>
    public class AnpMassOperationInterface
    {
        /// <summary>
        /// Bundles a device with one of its interfaces and its project for bulk operations; no
        /// check ties the three together.
        /// </summary>
        public AnpMassOperationInterface(IAnpProject group, IAnpDevice device, IAnpInterface anpInterface)
        {
            Group = group;
            Device = device;
            AnpInterface = anpInterface;
        }

        /// <summary>
        ///     Group that the Device belongs to.
        /// </summary>
        public IAnpProject Group { get; private set; }

        /// <summary>
        ///     <see cref="Device" />
        /// </summary>
        public IAnpDevice Device { get; private set; }

        /// <summary>
        ///     Interface of the Device
        /// </summary>
        public IAnpInterface AnpInterface { get; private set; }
    }
}
