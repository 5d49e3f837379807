namespace Velteza.Scanner.Common.Enums
{
    /// <summary>
    /// Device ids (manufacturer 42) of the station families that need their own treatment, as the
    /// device image resolver names them: 786 ET 200MP, 787 ET 200SP, 788 ET 200AL.
    /// </summary>
    public enum DeviceType
    {
        Et200MpPNIO = 786,
        Et200SpPNIO = 787,
        Et200AL = 788,
    }
}
