/*
 * Declares a settable pair of an integer exit code and a message text.
 */
namespace Dorroro.Common.Interfaces
{
    public interface IGuiResultData
    {
        int ExitCode { get; set; }
        string Message { get; set; }
    }
}
