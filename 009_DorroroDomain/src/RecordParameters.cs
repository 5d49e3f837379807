using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Dorroro.Domain.Interfaces;

namespace Dorroro.Domain
{
    /// <summary>
    /// Implements both the domain and the scanner interface so DeviceControl can cast it to
    /// IScannerRecordParameters and hand it on unchanged.
    /// </summary>
    public class RecordParameters : IRecordParameters, IScannerRecordParameters
    {
        /// <summary>
        /// Interface of a device provided by calle
        /// </summary>
        public IScannerDevice Device { get; set; }
          
        public uint Api { get; set; }
        
        public ushort Slot { get; set; }
        
        public ushort Subslot { get; set; }
        
        public ushort Index { get; set; }
        
        /// <summary>
        /// Wether this operation needs to be traced or not.
        /// When TracePath is null or empty it is not traced, 
        /// when it has a value it will be traced on that folder
        /// </summary>
        public bool Trace { get { return !string.IsNullOrEmpty(TracePath); } }

        /// <summary>
        /// Folder where this operation is traced
        /// </summary>
        public string TracePath { get; set; }
        
        public FrameCallback FrameCallback { get; set; }
        
        public RecordOperation Operation { get; set; }
        
        public byte[] RecordData { get; set; }
        
        public int DataLength { get; set; }
        
        public bool KeepConnection { get; set; }
        
        public bool KeepTrace { get; set; }

        public bool WaitForFack { get; set; }
        
        /// <summary>
        /// UseIpAddress and UseMacAddress come only from the address strings. Both are true when
        /// both addresses are filled.
        /// </summary>
        public bool UseIpAddress { get { return !string.IsNullOrEmpty(IpAddress); } }
        
        public bool UseMacAddress { get { return !string.IsNullOrEmpty(MacAddress); } }
        
        public string IpAddress { get; set; }
        
        public string MacAddress { get; set; }
        
        public bool UseSupervisorAr { get; set; }
        
        public bool UseAdvancedStartupMode { get; set; }
        
        public bool IsFinished { get; set; }
        
        public bool IsFragment { get; set; }
        
        public ushort FragmentNumber { get; set; }
        
        public byte SerialNumber { get; set; }
        
        public uint SequenceNumber { get; set; }
        
        public byte Flags1 { get; set; } 
        
        public bool ForceRefresh { get; set; } 

        public string ArUuid { get; set; }
    }
}
