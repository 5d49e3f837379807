namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The outcome of a DCP request.
    /// </summary>
    public enum DcpErrors
    {
        NO_ERROR,
        OK,
        Ok,
        COMMUNICATION_ERROR
    }
}
