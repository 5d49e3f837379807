using System.Runtime.InteropServices;

namespace Dorroro.Domain
{
    /// <summary>
    /// State change of the IO-test AR as the IO-controller reports it (sequential layout the native
    /// side fills).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ArInfo
    {
        public int OperationCode;
        public int ErrorType;
        public int Reason;
        public int DataStatus;
    }
}
