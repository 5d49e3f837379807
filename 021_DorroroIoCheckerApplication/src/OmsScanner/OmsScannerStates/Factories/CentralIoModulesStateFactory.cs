/*
 * Builds the state tree for one central-module scan. The root is a StartState with one branch for
 * each controller that has a usable interface. Each branch reads the modules from the controller
 * over OMS and then updates their parameters from GSDML data. Every state in the tree shares the
 * same utilities object.
 */
using System.Linq;
using Dorroro.Utilities.SerializableCollections;
using Dorroro.Gsdml;
using Dorroro.Domain;
using Dorroro.Common.Interfaces;
using Dorroro.Gsdml.Interfaces;
using IGsdmlManager = Dorroro.Gsdml.Interfaces.IGsdmlManager;
using Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain;
using Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.States;

namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Factories
{
    public class CentralIoModulesStateFactory : ICentralIoModulesStateFactory
    {
        #region Implementation of ICentralIoModulesStateFactory

        /// <summary>
        /// Creates one controller branch, in which reading the modules always happens before
        /// updating their parameters.
        /// </summary>
        public ICentralIoModuleState Create(IDevice device, IPnInterface pnInterface, IGsdmlManager gsdmlManager, ICentralIoModuleUtilities utilities)
        {
            var initialState = new ReadCentralModulesState(device, pnInterface, utilities);
            initialState.RegisterNextState(new UpdateModuleParametersState(device, gsdmlManager, utilities));
            return initialState;
        }

        public ICentralIoModuleState Create(ITopologyManager topologyManager, IGsdmlManager gsdmlManager, ICentralIoModuleUtilities utilities)
        {
            var devices = topologyManager.OnlineTopology.DeviceCollection;
            var initialState = new StartState(utilities);
            // The devices come from the online topology at the moment of the call; devices found
            // later are not included.
            foreach (var device in devices)
                if (device.InterfaceRole == Velteza.Scanner.Domain.ScannerInterfaceRole.Controller ||
                    device.InterfaceRole == Velteza.Scanner.Domain.ScannerInterfaceRole.LocalController)
                {
                    // Uses the first interface that is both local and able to communicate. With
                    // two controllers where only one has such an interface, the root gets exactly
                    // one child.
                    var pnInterface = device.Interfaces.FirstOrDefault(p => p.IsCommunicationPossible && p.IsLocal);
                    if (pnInterface != null)
                        initialState.RegisterNextState(Create(device, pnInterface, gsdmlManager, utilities));
                }

            return initialState;
        }

        #endregion
    }
}
