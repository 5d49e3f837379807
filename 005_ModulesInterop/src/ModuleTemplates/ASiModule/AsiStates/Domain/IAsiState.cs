/*
 * One state: it gives a module's records, sets records from old and new address bytes, and yields
 * the next state, optionally chosen by a data byte.
 */
using System.Collections.Generic;


namespace ModulesInterop.ModuleTemplates.ASiModule.AsiStates.Domain
{
    public interface IAsiState
    {
        List<IModuleRecord> GetRecords(IoCheckerModule module);
        void SetRecords(IoCheckerModule module, byte oldAddress, byte newAddress);
        IAsiState GetNextState();
        IAsiState GetNextState(byte data);
    }
}
