namespace Dorroro.Common.Scanner
{
    /// <summary>
    /// Declares all possible DCE/RPC operations that can be sent/requested by the scanner.
    /// </summary>
    public enum RecordOperation
    {
        /// <summary>
        /// Read operation: Reads a record from the provided device interface.
        /// </summary>
        Read = 0,

        /// <summary>
        /// Write operation: Writes a given record to the provided device interface.
        /// </summary>
        Write = 1,

        /// <summary>
        /// Connect operation: Establishes an application relationship (AR) connection to the provided device interface.
        /// </summary>
        Connect = 2,

        /// <summary>
        /// Release operation: Releases an existing application relationship (AR) connection to the provided device interface.
        /// </summary>
        Release = 3
    }
}
