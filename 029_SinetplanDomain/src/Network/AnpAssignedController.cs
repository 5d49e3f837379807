/*
 * Pairs a controller device with one of its own interfaces, checked when the pair is built, and
 * reports later changes to either side through OnPropertyChanged from AnpBase;
 * AnpAssignedControllers keeps a list of these pairs.
 */
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;
using Sinetplan.Domain.Properties;
using System;

namespace Sinetplan.Domain.Network
{
    public class AnpAssignedController : AnpBase, IAnpAssignedController
    {
        private IAnpDevice device;
        private IAnpInterface _interface;

        /// <summary>
        /// Checks run in order: null device, null interface, then whether controller.Interfaces
        /// contains the interface; any failure throws before a property is set, so a new object
        /// always starts with a matching pair.
        /// </summary>
        public AnpAssignedController(IAnpDevice controller, IAnpInterface controllerInterface)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");

            if (controllerInterface == null)
                throw new ArgumentNullException("controllerInterface");

            if (!controller.Interfaces.Contains(controllerInterface))
                throw new ArgumentException(Resources.Msg_AnpDomain_AnpAssignedControllers_IncorrectInterface,
                    "controllerInterface");

            this.Device = controller;
            this.Interface = controllerInterface;
        }

        /// <summary>
        ///     Gets or sets the AnpDevice associated with this
        /// </summary>
        public IAnpDevice Device
        {
            get { return device; }
            // Setters skip the constructor's checks, so a later assignment can break the pairing
            // or store null.
            set
            {
                device = value;
                OnPropertyChanged("Device");
            }
        }

        public IAnpInterface Interface
        {
            get { return _interface; }
            set
            {
                _interface = value;
                OnPropertyChanged("Interface");
            }
        }
    }
}
