using Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain;

namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.States
{
    /// <summary>
    /// Does nothing itself. It is the root that runs the per-controller chains in registration
    /// order.
    /// </summary>
    public class StartState : CentralIoModuleState
    {
        public StartState(ICentralIoModuleUtilities ioDataStateUtilities) : base(ioDataStateUtilities)
        {           
        }    

        public override void Process()
        {            
            ProcessNextStates();
        }
    }
}
