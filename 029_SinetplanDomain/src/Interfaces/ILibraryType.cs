namespace Sinetplan.Domain.Interfaces
{
  /// <summary>
  /// This interface sets the library type for transformation files
  /// </summary>
  public interface ILibraryType
  {
    /// <summary>
    /// TRUE = Library element has changed, false otherwise
    /// </summary>
    bool IsChanged { get; set; }

    /// <summary>
    /// The LibraryType of this element
    /// </summary>
    LibraryType LibraryType { get; set; }
  }
}
