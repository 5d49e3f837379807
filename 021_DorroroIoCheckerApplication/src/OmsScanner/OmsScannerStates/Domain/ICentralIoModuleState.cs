/*
 * Defines one state in a chain of central IO module states, which can be processed, marked
 * finished and linked to a following state.
 */
namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain
{
    public interface ICentralIoModuleState
    {
        ICentralIoModuleState RegisterNextState(ICentralIoModuleState nextState);

        bool IsFinished { get; set; } 
            
        void Process();
        void ProcessNextStates();
    }
}
