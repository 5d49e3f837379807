using System.Collections.Generic;

namespace Dorroro.Domain.Interfaces {
  /// <summary>
  /// This is the interface which is used when searching for values in some domain object. 
  /// </summary>
  public interface ISearchable {
    /// <summary>
    /// Initiates a search with the provided expression in the provided properties
    /// </summary>
    /// <param name="expression">The expression which is to be search for.</param>
    /// <param name="allowedProperties">The properties which the search should be part of.</param>
    /// <returns><see cref="bool" /> indicating if something corresponding to the search expression was found.</returns>
    bool Search(string expression, IList<string> allowedProperties);
  }
}
