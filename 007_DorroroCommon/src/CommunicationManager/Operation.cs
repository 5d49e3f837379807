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

        ArDataRead,

        Connect,

        ConnectDevice,

        ConnectGeneric,

        DiagBufer,

        DiagnosticBufferRead,

        GenericReadRecord,

        GetArData,

        GetDeviceArDataRecord,

        GetDeviceArDataRecords,

        GetDeviceModuleRecords,

        GetDeviceModulesRecord,

        IMDataRead,

        PEWriteData,

        POIReadDiagnosticBuffer,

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

        ReadModuleImRecord,

        ReadPdPortFoData,

        ReadPortConfiguration,

        ReadRealIdentificationData,

        ReadRecord,

        ReadRecordData,

        ReadWhiteBaseUnit,

        RefreshModules,

        ReleaseGeneric,

        WriteGenericRecord,

        WriteRecordData
    }
}
