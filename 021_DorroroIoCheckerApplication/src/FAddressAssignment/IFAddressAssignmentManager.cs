namespace Dorroro.IoCheckerApplication.FAddressAssignment
{
    using Dorroro.Domain;

    /// <summary>
    /// Assigns the F-addresses of a station's fail-safe modules again (the reset that the device
    /// context menu offers): an IO test with the fail-safe modules taken in writes them, and the
    /// progress goes out as <c>FAddressMessageEvent</c>.
    /// </summary>
    public interface IFAddressAssignmentManager
    {
        void ResetFAddresses(IDevice device);
    }
}
