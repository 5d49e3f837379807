using System;

namespace Sinetplan.Domain
{
  /// <summary>
  /// Every library element must have a library type which is used
  /// for handling libraries e.g. for serialization and export of library elements
  /// </summary>
  [Serializable]
  public enum LibraryType
  {
    /// <summary>
    /// Implicit numbering from 0, so the order is part of the serialized form.
    /// </summary>
    Unknown,

    Global,

    Project,

    Generic,

    Local,

    Template
  }
}
