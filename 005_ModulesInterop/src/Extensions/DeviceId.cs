namespace ModulesInterop.Extensions
{
    /// <summary>
    /// Device IDs (vendor 42) of the stations that have their own device view module.
    /// </summary>
    public enum DeviceId : ushort
    {
        ET200pro = 0x0305,
        ET200MP = 0x0312,
        HCS4300 = 0x1002,
        HCS4200 = 0x1003
    }
}
