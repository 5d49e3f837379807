namespace Dorroro.Scanner.Infrastructure
{
    /// <summary>
    /// Where the scanner writes its trace and record files.
    /// </summary>
    public interface IScannerSettings
    {
        /// <summary>
        /// Ends with a directory separator, so file names are appended directly.
        /// </summary>
        string TraceDirectory { get; }

        string RecordDirectory { get; }

        /// <summary>
        /// A record file path that does not exist yet.
        /// </summary>
        string GetNextRecordPath();
    }
}
