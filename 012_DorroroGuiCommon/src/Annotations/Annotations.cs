using System;

// ReSharper disable once CheckNamespace
namespace Dorroro.Gui.Common.Annotations
{
    // copied from JetBrains.Annotations
    public enum AssertionConditionType
    {
        IS_TRUE = 0, // ReSharper disable once InconsistentNaming
        IS_FALSE = 1, // ReSharper disable once InconsistentNaming
        IS_NULL = 2, // ReSharper disable once InconsistentNaming
        IS_NOT_NULL = 3
    }

    // copied from JetBrains.Annotations
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>Method does not use or modify content of the collection.</summary>
        None = 0x0, // ReSharper disable once UnusedMember.Global
        /// <summary>Method only reads content of the collection but does not modify it.</summary>
        Read = 0x1, // ReSharper disable once UnusedMember.Global
        /// <summary>Method can change content of the collection but does not add new elements.</summary>
        ModifyExistingContent = 0x2, // ReSharper disable once UnusedMember.Global
        /// <summary>Method can add new elements to the collection.</summary>
        UpdatedContent = ModifyExistingContent | 0x4, // ReSharper disable once UnusedMember.Global
    }

    // copied from JetBrains.Annotations
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is declared before the members it combines, which an enum allows. Its value is
        /// Access | Assign | InstantiatedWithFixedConstructorSignature = 1 | 2 | 4 = 7.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature, /// <summary>Only entity marked with attribute considered used.</summary>
        Access = 1, /// <summary>Indicates implicit assignment to a member.</summary>
        Assign = 2, /// <summary>Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.</summary>
        InstantiatedWithFixedConstructorSignature = 4, /// <summary>Indicates implicit instantiation of a type.</summary>
        /// <summary>
        /// InstantiatedNoFixedConstructorSignature (8) lies outside Default, so it must be set
        /// explicitly.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8, // ReSharper disable once UnusedMember.Global
    }

    // copied from JetBrains.Annotations
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default is an alias with the same value as Itself (1), so the two compare equal.
        /// </summary>
        Default = Itself, /// <summary>Only entity marked with attribute considered used.</summary>
        Itself = 1, /// <summary>Indicates implicit assignment of use to all the members of a type.</summary>
        Members = 2, // ReSharper disable once UnusedMember.Global
        /// <summary>
        /// WithMembers is Itself | Members = 1 | 2 = 3.
        /// </summary>
        WithMembers = Itself | Members, // ReSharper disable once UnusedMember.Global
    }
}
