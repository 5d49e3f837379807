namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// Direction of a record access.
    /// </summary>
    public enum RecordOperation
    {
        Read = 0,
        Write = 1
    }
}
