namespace Dorroro.Common.CommunicationManager
{
    /// <summary>
    /// The kind of request a communication failure or finished event reports; Unknown is the
    /// zero value an unset OperationType reads as.
    /// </summary>
    public enum Operation
    {
        Unknown = 0,

        AbortCommunication,

        Connect,

        ConnectDevice,

        ConnectGeneric,


        GenericReadRecord,




        IMDataRead,

        PEWriteData,

        PdRealData,

        ReadApiData,

        ReadArData,

        ReadArDataMultiple,

        ReadDiagnosticData,

        ReadGenericImplicitRecord,

        ReadGenericRecord,

        ReadIdentification,

        ReadIoLinkMasterPortConfiguration,

        ReadModuleBaseUnit,

        ReadModuleIm1Record,

        ReadModuleIm2Record,

        ReadModuleIm3Record,

        ReadModuleImRecord,

        ReadPdPortFoData,

        ReadPortConfiguration,

        ReadRealIdentificationData,

        ReadRecord,

        ReadRecordData,

        ReadWhiteBaseUnit,

        ReleaseGeneric,

        WriteGenericRecord,

        WriteRecordData,

        // Names of the same operations that the readers of the events use.
        ArDataRead = ReadArData,
        GetArData = ReadArData,
        GetDeviceArDataRecord = ReadArData,
        GetDeviceArDataRecords = ReadArDataMultiple,
        DiagBufer = ReadDiagnosticData,
        DiagnosticBufferRead = ReadDiagnosticData,
        POIReadDiagnosticBuffer = ReadDiagnosticData,
        RefreshModules = ReadRealIdentificationData,
        GetDeviceModulesRecord = ReadRealIdentificationData,
        GetDeviceModuleRecords = ReadRealIdentificationData
    }
}
