namespace Dorroro.Domain
{
    /// <summary>
    /// PROFINET device IDs that some parts treat apart by name.
    /// </summary>
    public enum DeviceID
    {
        /// <summary>
        /// The device (0x0312) whose head module sits in slot 1, so its modules start at slot 2
        /// (the core and the record addresses test the number itself).
        /// </summary>
        VPhone = 0x0312
    }
}
