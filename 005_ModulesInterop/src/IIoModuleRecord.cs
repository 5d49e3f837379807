namespace ModulesInterop
{
    /// <summary>
    /// Whether a record is read from the module or written to it.
    /// </summary>
    public enum ModuleRecordTypeEnum
    {
        Unknown,
        Read,
        Write,

        // Names the IO controller's IO check uses.
        ReadRecord = Read,
        WriteRecord = Write
    }


    /// <summary>
    /// Addresses one data record by API, slot, subslot and index.
    /// </summary>
    public interface IModuleRecord
    {
        ModuleRecordTypeEnum    Type            { get; set; }
        int                     Api             { get; set; }
        int                     SlotNumber      { get; set; }
        int                     SubslotNumber   { get; set; }
        int                     Index           { get; set; }
        int                     RecordLength    { get; set; }
        byte[]                  RecordData      { get; set; }
    }
}
