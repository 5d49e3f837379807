using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.Factories {
  /// <summary>
  /// This is the main domain factory interface which can be used for creating DorroRo specific objects.
  /// </summary>
  public interface IDorroroDomainFactory : IScannerDomainFactory {

    /// <summary>
    /// Creates an instance of type <see cref="IPnInterface"/>
    /// </summary>
    /// <returns>An instance of <see cref="IPnInterface"/></returns>
    IPnInterface CreateIPnInterface();
  }
}
