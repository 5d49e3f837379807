using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain;
using IGsdmlManager = Dorroro.Gsdml.Interfaces.IGsdmlManager;

namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Factories
{
    /// <summary>
    /// Builds the state chains that read the central modules of controllers.
    /// </summary>
    public interface ICentralIoModulesStateFactory
    {
        /// <summary>
        /// The chain of one controller reached through <paramref name="pnInterface"/>.
        /// </summary>
        ICentralIoModuleState Create(IDevice device, IPnInterface pnInterface, IGsdmlManager gsdmlManager, ICentralIoModuleUtilities utilities);

        /// <summary>
        /// The chain of every controller of the online topology.
        /// </summary>
        ICentralIoModuleState Create(ITopologyManager topologyManager, IGsdmlManager gsdmlManager, ICentralIoModuleUtilities utilities);
    }
}
