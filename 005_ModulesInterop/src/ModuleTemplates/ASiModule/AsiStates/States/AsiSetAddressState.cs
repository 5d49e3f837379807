using System.Collections.Generic;
using ModulesInterop.ModuleTemplates.ASiModule.AsiStates.Domain;

namespace ModulesInterop.ModuleTemplates.ASiModule.AsiStates.States
{
    /// <summary>
    /// Writes the address change (old address, new address) once, then reads its 2-byte status;
    /// the status answer restarts monitoring.
    /// </summary>
    public class AsiSetAddressState : IAsiState
    {
        private byte[] request;
        private bool isWritten;

        public List<IModuleRecord> GetRecords(IoCheckerModule module)
        {
            var record = isWritten
                ? AsiRecords.Create(module, ModuleRecordTypeEnum.Read, 2, null)
                : AsiRecords.Create(module, ModuleRecordTypeEnum.Write, request.Length, request);
            return new List<IModuleRecord> { record };
        }

        public void SetRecords(IoCheckerModule module, byte oldAddress, byte newAddress)
        {
            request = new[] { oldAddress, newAddress };
            isWritten = false;
        }

        /// <summary>
        /// After the write the state stays to read the status until the status answer sets the
        /// start state again.
        /// </summary>
        public IAsiState GetNextState()
        {
            isWritten = true;
            return this;
        }

        public IAsiState GetNextState(byte data)
        {
            return this;
        }
    }
}
