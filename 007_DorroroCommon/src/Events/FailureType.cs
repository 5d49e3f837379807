namespace Dorroro.Common.Events
{
    /// <summary>
    /// None is zero, the default of an unset TypeOfFailure.
    /// </summary>
    public enum FailureType
    {
        None = 0,

        ReadRecordEmpty = 1,

        ReadRecordInvalidIndex = 2,

        ReadRecordNoResponse = 3,

        /// <summary>
        /// No answer before the reader's or writer's timer ran out: the same as ReadRecordNoResponse.
        /// </summary>
        Timeout = ReadRecordNoResponse,

        /// <summary>
        /// The record was answered without data: the same as ReadRecordEmpty.
        /// </summary>
        NoRecordData = ReadRecordEmpty,

        /// <summary>
        /// A write got no answer in time.
        /// </summary>
        InputTimeout = 4,

        /// <summary>
        /// The request failed, timed out or threw in the processing below the communication manager.
        /// </summary>
        Protocol = 5,

        /// <summary>
        /// The answer carries no PNIO status.
        /// </summary>
        PackageLevel = 6,

        /// <summary>
        /// The device refused the access with PNIO error code 1 0xB0 (invalid index).
        /// </summary>
        ConnectionLevel = 7,

        /// <summary>
        /// The device does not hold the record asked for.
        /// </summary>
        RequestedRecordNotFound = 8,

        NoDiagnosticData = 9,

        DeviceUnreachable = 10,

        ErrNotSupported = 11
    }
}
