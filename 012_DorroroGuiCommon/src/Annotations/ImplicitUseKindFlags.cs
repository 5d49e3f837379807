/*
 * Flags for implicit use; Default (7) combines Access, Assign and fixed-signature instantiation,
 * but not 8.
 */
using System;

namespace Dorroro.Gui.Common.Annotations
{
  [Flags]
  public enum ImplicitUseKindFlags
  {
    Default = 7,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8,
  }
}
