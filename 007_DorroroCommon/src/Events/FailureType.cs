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

        ReadRecordNoResponse = 3
    }
}
