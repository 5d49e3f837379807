using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Domain
{
  /// <summary>Image resolver interface.</summary>
  public interface IImageResolver
  {
    /// <summary>Resolves the specified image for the device.</summary>
    /// <param name="device">Device to resolve image for.</param>
    /// <returns>The resolved image.</returns>
    object Resolve(IDevice device);

    /// <summary>Registers next resolver.</summary>
    /// <param name="nextResolver">Next resolver.</param>
    /// <returns>Image resolver.</returns>
    IImageResolver RegisterNextResolver(
      IImageResolver nextResolver);
  }
}
