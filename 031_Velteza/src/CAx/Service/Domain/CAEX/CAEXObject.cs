using System.Collections.Generic;

namespace Velteza.CAx.Service.Domain.CAEX
{
    /// <summary>
    /// A named CAEX object with an ID and attributes.
    /// </summary>
    public abstract class CAEXObject
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public List<AttributeType> Attribute { get; } = new List<AttributeType>();
    }

    /// <summary>
    /// A CAEX attribute: a name and a value.
    /// </summary>
    public class AttributeType
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// An external interface of an element; <see cref="Owner"/> is the element that holds it.
    /// </summary>
    public class InterfaceClassType : CAEXObject
    {
        public string RefBaseClassPath { get; set; }

        public InternalElementType Owner { get; set; }
    }

    /// <summary>
    /// A link between two external interfaces, given as "ElementID:InterfaceName"; the partners are
    /// resolved when the file is read (null if not found).
    /// </summary>
    public class SystemUnitClassTypeInternalLink
    {
        public string Name { get; set; }

        public string RefPartnerSideA { get; set; }

        public string RefPartnerSideB { get; set; }

        public InterfaceClassType PartnerSideA { get; set; }

        public InterfaceClassType PartnerSideB { get; set; }
    }

    /// <summary>
    /// An element of an instance hierarchy with its role classes, interfaces, children and links.
    /// </summary>
    public class InternalElementType : CAEXObject
    {
        public InternalElementType Parent { get; set; }

        /// <summary>
        /// Paths of the role requirements and supported role classes.
        /// </summary>
        public List<string> RoleClassPaths { get; } = new List<string>();

        public List<InterfaceClassType> ExternalInterface { get; } = new List<InterfaceClassType>();

        public List<InternalElementType> InternalElement { get; } = new List<InternalElementType>();

        public List<SystemUnitClassTypeInternalLink> InternalLink { get; } = new List<SystemUnitClassTypeInternalLink>();
    }
}
