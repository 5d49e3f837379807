namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// Isochrone mode of a submodule.
    /// </summary>
    public interface IGsdmlIsochroneMode
    {
        bool IsochroneModeRequired { get; set; }
    }
}
