namespace Velteza.Common.Interfaces
{
    /// <summary>
    /// The options manager as named by the view models; the same options as
    /// <see cref="Velteza.Services.Interfaces.IOptionsManagerV2"/>.
    /// </summary>
    public interface IOptionsManagerV2 : Velteza.Services.Interfaces.IOptionsManagerV2
    {
    }
}
