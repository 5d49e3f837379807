/*
 * Declares enumerations used as annotation options. The flag enums combine single bits with OR, so
 * CollectionAccessType.UpdatedContent is 6 and ImplicitUseKindFlags.Default is 7.
 */
using System;

namespace Dorroro.Core.Annotations {
  // ReSharper disable InconsistentNaming

  public enum AssertionConditionType {
    IS_TRUE = 0,
    IS_FALSE = 1,
    IS_NULL = 2,
    IS_NOT_NULL = 3
  }

  [Flags]
  public enum CollectionAccessType {
    None = 0,
    Read = 1,
    ModifyExistingContent = 2,
    UpdatedContent = ModifyExistingContent | 4
  }

  [Flags]
  public enum ImplicitUseTargetFlags {
    /// <summary>
    /// Default refers to Itself before Itself is declared, which C# allows in enums, so Default
    /// equals 1.
    /// </summary>
    Default = Itself,
    Itself = 1,
    Members = 2,
    WithMembers = Itself | Members
  }

  [Flags]
  public enum ImplicitUseKindFlags {
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8,
  }

  // ReSharper restore InconsistentNaming
}
