using System.Collections.Generic;

namespace Dorroro.IoCheckerWrapper.Shared
{
    /// <summary>
    /// Output data to write to one submodule.
    /// </summary>
    public class WriteIoInfo
    {
        public int ApiNr { get; set; }
        public int ModuleNr { get; set; }
        public int SubslotNr { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Input data to read from one submodule.
    /// </summary>
    public class ReadIoInfo
    {
        public int ApiNr { get; set; }
        public int ModuleNr { get; set; }
        public int SubslotNr { get; set; }
    }

    /// <summary>
    /// A record to read (RecordLenght bytes) or to write (RecordData); Type is a ModuleRecordTypeEnum value.
    /// </summary>
    public class RecordInfo
    {
        public int Type { get; set; }
        public int ApiNr { get; set; }
        public int ModuleNr { get; set; }
        public int SubslotNr { get; set; }
        public int RecordIndex { get; set; }
        public int RecordLenght { get; set; }
        public byte[] RecordData { get; set; }
    }

    /// <summary>
    /// The reads and record requests of one update cycle.
    /// </summary>
    public class UpdateData
    {
        public List<ReadIoInfo> ReadIoInfos { get; set; }
        public List<RecordInfo> RecordInfos { get; set; }
    }
}
