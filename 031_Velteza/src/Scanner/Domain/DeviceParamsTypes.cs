namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// Which parameters a DCP set request writes.
    /// </summary>
    public enum DeviceParamsTypes
    {
        All,
        Ip,
        IpParameters,
        Name,
        NameOfStation
    }
}
