/*
 * Declares a class that holds no fields and whose constructor does nothing.
 */
namespace Dorroro.Common.CaptureManager
{
    using PcapDotNet.Packets;

    public class CaptureFile
    {
        public CaptureFile()
        {
        }
    }
}
