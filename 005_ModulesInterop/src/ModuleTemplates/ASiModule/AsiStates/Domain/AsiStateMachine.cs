using System.Collections.Generic;
using ModulesInterop.ModuleTemplates.ASiModule.AsiStates.States;

namespace ModulesInterop.ModuleTemplates.ASiModule.AsiStates.Domain
{
    /// <summary>
    /// Steps through the record traffic of an ASi master: monitoring reads the slave list, an
    /// address change writes its request and then reads its status.
    /// </summary>
    public class AsiStateMachine : IAsiStateMachine
    {
        public AsiStateMachine()
        {
            SetStartState();
        }

        public IAsiState CurrentState { get; private set; }

        public void SetNextState()
        {
            CurrentState = CurrentState.GetNextState();
        }

        public void SetNextState(byte data)
        {
            CurrentState = CurrentState.GetNextState(data);
        }

        public void SetStartState()
        {
            CurrentState = new AsiReadSlavesState();
        }

        public List<IModuleRecord> GetRecords(IoCheckerModule module)
        {
            return CurrentState.GetRecords(module);
        }

        /// <summary>
        /// Starts an address change from the current state.
        /// </summary>
        public void SetRecords(IoCheckerModule module, byte oldAddress, byte newAddress)
        {
            CurrentState = new AsiSetAddressState();
            CurrentState.SetRecords(module, oldAddress, newAddress);
        }
    }
}
