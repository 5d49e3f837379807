namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    using Velteza.Network.Communication.PacketCommunication.Domain;

    /// <summary>
    /// A request that goes through an application relation (AR) of the device.
    /// </summary>
    public interface IArRequestParameters
    {
        Uuid ArUuid { get; }
    }
}
