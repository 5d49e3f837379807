namespace Dorroro.Common.Annotations {
  using System;

  /// <summary>
  /// Values combine bitwise. UpdatedContent is 2 | 4 = 6, so it includes ModifyExistingContent.
  /// </summary>
  [Flags]
  public enum CollectionAccessType {
    /// <summary>Method does not use or modifies content of the collection.</summary>
    None = 0,
    /// <summary>Method only reads content of the collection but does not modify it.</summary>
    Read = 1,
    /// <summary>Method can change content of the collection but does not add new elements.</summary>
    ModifyExistingContent = 2,
    /// <summary>Method can add new elements to the collection.</summary>
    UpdatedContent = ModifyExistingContent | 4
  }

  [Flags]
  public enum ImplicitUseKindFlags {
    /// <summary>
    /// Default is 1 | 2 | 4 = 7. It may name members declared below it because enum constants are
    /// not order-dependent.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>Only entity marked with attribute considered used.</summary>
    Access = 1,
    /// <summary>Indicates implicit assignment to a member.</summary>
    Assign = 2,
    /// <summary>Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.</summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>Indicates implicit instantiation of a type.</summary>
    InstantiatedNoFixedConstructorSignature = 8
  }
  
  /// <summary>
  /// Default equals Itself (1); WithMembers is 1 | 2 = 3.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags {
    /// <summary>For method, indicates the entity to be used. Default.</summary>
    Default = Itself,
    /// <summary>Itself (i.e. type, method, and so on).</summary>
    Itself = 1,
    /// <summary>Members of entity marked with attribute.</summary>
    Members = 2,
    /// <summary>Entity marked with attribute and all its members.</summary>
    WithMembers = Itself | Members
  }

  /// <summary>
  /// Not flags: the values are exclusive choices from 0 to 3.
  /// </summary>
  public enum AssertionConditionType {
    /// <summary>Indicates that the marked parameter should be evaluated to true.</summary>
    IS_TRUE = 0,
    /// <summary>Indicates that the marked parameter should be evaluated to false.</summary>
    IS_FALSE = 1,
    /// <summary>Indicates that the marked parameter should be evaluated to null value.</summary>
    IS_NULL = 2,
    /// <summary>Indicates that the marked parameter should be evaluated to not null value.</summary>
    IS_NOT_NULL = 3
  }
}
