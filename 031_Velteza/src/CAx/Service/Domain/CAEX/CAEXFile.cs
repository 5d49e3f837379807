using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Velteza.CAx.Service.Domain.CAEX
{
    /// <summary>
    /// A CAEX (AutomationML) file: its instance hierarchies, each read as an element holding the
    /// top elements. Element names are matched without their XML namespace, so CAEX 2.15 and 3.0 read
    /// alike.
    /// </summary>
    public class CAEXFile
    {
        /// <summary>
        /// Each hierarchy is read as an element with only a Name and no ID, so no link can ever
        /// point at it.
        /// </summary>
        public List<InternalElementType> InstanceHierarchy { get; } = new List<InternalElementType>();

        /// <summary>
        /// Reads the file at <paramref name="path"/> and resolves the partners of every internal link.
        /// </summary>
        public static CAEXFile Load(string path)
        {
            // Only the root's local name is checked, so any CAEX namespace is accepted.
            var root = XDocument.Load(path).Root;
            if (root == null || root.Name.LocalName != "CAEXFile")
                throw new FormatException($"'{path}' is not a CAEX file.");

            var file = new CAEXFile();
            foreach (var hierarchy in Children(root, "InstanceHierarchy"))
            {
                var element = new InternalElementType { Name = (string)hierarchy.Attribute("Name") };
                ReadContent(hierarchy, element);
                file.InstanceHierarchy.Add(element);
            }

            // Maps each ID to its element over all levels. Elements without an ID are left out,
            // and when an ID repeats, the first in document order wins.
            var elements = file.InstanceHierarchy.SelectMany(Flatten).Where(e => !string.IsNullOrEmpty(e.ID))
                .GroupBy(e => e.ID).ToDictionary(g => g.Key, g => g.First());
            // Links are resolved only after the whole file is read, so a link may name an element
            // that appears later in the file.
            foreach (var link in file.InstanceHierarchy.SelectMany(Flatten).SelectMany(e => e.InternalLink))
            {
                link.PartnerSideA = Resolve(elements, link.RefPartnerSideA);
                link.PartnerSideB = Resolve(elements, link.RefPartnerSideB);
            }

            return file;
        }

        private static IEnumerable<XElement> Children(XElement parent, string name)
        {
            return parent.Elements().Where(e => e.Name.LocalName == name);
        }

        private static void ReadContent(XElement xml, InternalElementType element)
        {
            // Role paths from RoleRequirements and SupportedRoleClass go into one list in document
            // order. A missing reference attribute adds null.
            foreach (var role in xml.Elements())
            {
                if (role.Name.LocalName == "RoleRequirements")
                    element.RoleClassPaths.Add((string)role.Attribute("RefBaseRoleClassPath"));
                else if (role.Name.LocalName == "SupportedRoleClass")
                    element.RoleClassPaths.Add((string)role.Attribute("RefRoleClassPath"));
            }

            ReadAttributes(xml, element);

            foreach (var xmlInterface in Children(xml, "ExternalInterface"))
            {
                var externalInterface = new InterfaceClassType
                {
                    ID = (string)xmlInterface.Attribute("ID"),
                    Name = (string)xmlInterface.Attribute("Name"),
                    RefBaseClassPath = (string)xmlInterface.Attribute("RefBaseClassPath") ?? string.Empty,
                    Owner = element
                };
                ReadAttributes(xmlInterface, externalInterface);
                element.ExternalInterface.Add(externalInterface);
            }

            foreach (var xmlChild in Children(xml, "InternalElement"))
            {
                var child = new InternalElementType
                {
                    ID = (string)xmlChild.Attribute("ID"),
                    Name = (string)xmlChild.Attribute("Name"),
                    Parent = element
                };
                ReadContent(xmlChild, child);
                element.InternalElement.Add(child);
            }

            foreach (var xmlLink in Children(xml, "InternalLink"))
            {
                element.InternalLink.Add(new SystemUnitClassTypeInternalLink
                {
                    Name = (string)xmlLink.Attribute("Name"),
                    RefPartnerSideA = (string)xmlLink.Attribute("RefPartnerSideA") ?? string.Empty,
                    RefPartnerSideB = (string)xmlLink.Attribute("RefPartnerSideB") ?? string.Empty
                });
            }
        }

        private static void ReadAttributes(XElement xml, CAEXObject target)
        {
            foreach (var xmlAttribute in Children(xml, "Attribute"))
            {
                // The value is the text of the first Value child, or null when there is none.
                target.Attribute.Add(new AttributeType
                {
                    Name = (string)xmlAttribute.Attribute("Name"),
                    Value = (string)Children(xmlAttribute, "Value").FirstOrDefault()
                });
            }
        }

        private static IEnumerable<InternalElementType> Flatten(InternalElementType element)
        {
            // Pre-order: the element first, then each child's subtree in order.
            return new[] { element }.Concat(element.InternalElement.SelectMany(Flatten));
        }

        private static InterfaceClassType Resolve(IDictionary<string, InternalElementType> elements, string reference)
        {
            // A reference is "elementID:interfaceName", split at the first colon, so the name may
            // itself contain colons. For example, "E1:Port:A" gives ID "E1" and interface
            // "Port:A". No colon, an unknown ID or no interface of that name gives null.
            var separator = reference.IndexOf(':');
            if (separator < 0 || !elements.TryGetValue(reference.Substring(0, separator), out var element))
                return null;

            var interfaceName = reference.Substring(separator + 1);
            return element.ExternalInterface.FirstOrDefault(i => i.Name == interfaceName);
        }
    }
}
