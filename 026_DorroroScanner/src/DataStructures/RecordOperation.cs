/*
 * Enumerates two record operations, Read and Write, with explicit values 0 and 1.
 */
namespace Dorroro.Scanner.DataStructures
{
    public enum RecordOperation
    {
        Read = 0,
        Write = 1
    }
}
