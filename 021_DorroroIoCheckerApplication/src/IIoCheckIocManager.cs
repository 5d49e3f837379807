namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// The IO check of devices, driven through the PROFINET IO-controller.
    /// </summary>
    public interface IIoCheckIocManager : IIoCheckManager
    {
    }
}
