using System.Collections.Generic;
using ModulesInterop.ModuleTemplates.ASiModule.AsiStates.Domain;

namespace ModulesInterop.ModuleTemplates.ASiModule.AsiStates.States
{
    /// <summary>
    /// Monitoring: reads record 2, the slave list (2 header bytes, 8 bytes of activity bits and a
    /// 2-byte entry for each of the 64 slaves), on every cycle.
    /// </summary>
    public class AsiReadSlavesState : IAsiState
    {
        public const int RecordIndex = 2;

        public const int SlaveListLength = 10 + 64 * 2;

        public List<IModuleRecord> GetRecords(IoCheckerModule module)
        {
            return new List<IModuleRecord> { AsiRecords.Create(module, ModuleRecordTypeEnum.Read, SlaveListLength, null) };
        }

        public void SetRecords(IoCheckerModule module, byte oldAddress, byte newAddress)
        {
        }

        public IAsiState GetNextState()
        {
            return this;
        }

        public IAsiState GetNextState(byte data)
        {
            return this;
        }
    }

    /// <summary>
    /// Builds the records of the ASi master's record 2 in the module's first subslot.
    /// </summary>
    public static class AsiRecords
    {
        public static ModuleRecord Create(IoCheckerModule module, ModuleRecordTypeEnum type, int length, byte[] data)
        {
            return new ModuleRecord
            {
                Api = (int)module.Module.Api,
                SlotNumber = module.Module.ModuleIndex,
                SubslotNumber = 1,
                Index = AsiReadSlavesState.RecordIndex,
                RecordLength = length,
                RecordData = data,
                Type = type
            };
        }
    }
}
