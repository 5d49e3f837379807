namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// The IO check of controllers with on-board IOs (OMS).
    /// </summary>
    public interface IIoCheckOmsManager : IIoCheckManager
    {
    }
}
