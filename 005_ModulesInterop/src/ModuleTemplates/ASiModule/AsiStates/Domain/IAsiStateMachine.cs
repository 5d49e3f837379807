/*
 * Holds the current IAsiState. SetStartState resets it and the SetNextState overloads advance it.
 * GetRecords and SetRecords have the same signatures as IAsiState's.
 */
using System.Collections.Generic;


namespace ModulesInterop.ModuleTemplates.ASiModule.AsiStates.Domain
{
    public interface IAsiStateMachine
    {
        IAsiState CurrentState { get; }

        void SetNextState();
        void SetNextState(byte data);
        void SetStartState();
        List<IModuleRecord> GetRecords(IoCheckerModule module);
        void SetRecords(IoCheckerModule module, byte oldAddress, byte newAddress);
    }
}
