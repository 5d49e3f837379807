/*
 * Converts an AML project element into a Topology marked as Step7. Device descendants and
 * connection links are passed through the shared converter set, which reports progress via
 * setMessage and can be stopped via cancelConversion. Tag links are resolved last. Each link's tag
 * in a tag table is matched to a channel from the converters' channel bags, and the tag's name and
 * attributes are copied onto that channel.
 */
using Dorroro.Core.TopologyImporters.AML.Domain;
using Dorroro.Core.TopologyImporters.AML.Extensions;
using Dorroro.Core.TopologyImporters.AML.Helpers;
using Dorroro.Domain;
using Velteza.CAx.Service.Domain.CAEX;
using Velteza.CAx.Service.Extensions;
using Velteza.CAx.Service.Utils;
using Velteza.Common.ConverterPattern;
using Velteza.Common.ConverterPattern.Extensions;
using Velteza.Common.ConverterPattern.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    internal class TopologyUnfilteredConverter : AmlBaseCustomConverter<InternalElementType, Topology>
    {
        protected override string Message
        {
            get => "Converting Topology";
        }

        public TopologyUnfilteredConverter(CustomConverters converters) : base(converters)
        {
        }

        /// <summary>
        /// The local named device holds the Topology being built, not a single device.
        /// </summary>
        protected override Topology ConvertAmlType(InternalElementType project, Action<string> setMessage,
            Action cancelConversion)
        {
            var device = new Topology
            {
                ProjectName = project.Name,
                IsStep7 = true
            };

            var amlDevices = project
                .GetAllDescendantsOfRole(AmlRoles.Device, false)
                .Convert<InternalElementType, Dorroro.Domain.Device>(
                    Converters, setMessage,
                    cancelConversion).Cast<IDevice>().ToList();
            device.AddDevices(amlDevices);

            // Only links for which IsConnectionLink is true become Connection objects; tag links
            // are handled separately.
            var amlConnections = project.GetAllLinks().Where(c => c.IsConnectionLink()).Convert<SystemUnitClassTypeInternalLink, Connection>(Converters, setMessage, cancelConversion).ToList();
            device.Connections.AddRange(amlConnections);

            ResolveTags(project);

            return device;
        }

        /// <summary>
        /// For each tag link, side B supplies the tag table ID and tag name, and side A supplies
        /// the module ID and channel name. A link is skipped when either the tag or the channel is
        /// not found. The early return avoids scanning tag tables and channel bags when there are
        /// no tag links.
        /// </summary>
        private void ResolveTags(InternalElementType project)
        {
            var tagLinks = project.GetAllLinks().Where(l => l.IsTagLink()).ToList();
            if (!tagLinks.Any())
            {
                return;
            }

            var tagTables = project.GetAllDescendantsOfRole(AmlRoles.TagTable, false).ToList();
            var channels = Converters.GetChannelBags();

            foreach (var tagLink in tagLinks)
            {
                // Null when no table has the side-B ID; the ?. below then yields a null tag, and
                // the link is skipped.
                var firstMatchingTable = tagTables.FirstOrDefault(tt => tt.ID == tagLink.RefPartnerSideBId());

                var externalInterfaceClassType = firstMatchingTable?.GetExternalInterfacesOfRole(AmlRoles.Tag)
                    .FirstOrDefault(t =>
                        String.Equals(t.Name, tagLink.RefPartnerSideBType(), StringComparison.InvariantCulture));

                // A link with side-A ID "M1" and type "Ch0" matches a bag whose ModuleId is "M1"
                // and Channel.Name is "Ch0"; the comparisons are case-sensitive, and only the
                // first match is used.
                var channel = channels
                    .FirstOrDefault(c => String.Equals(c.ModuleId, tagLink.RefPartnerSideAId(), StringComparison.InvariantCulture) &&
                                         String.Equals((c.Channel).Name, tagLink.RefPartnerSideAType(), StringComparison.InvariantCulture))?.Channel;

                if (externalInterfaceClassType == null || channel == null)
                {
                    continue;
                }

                // Existing channel values are overwritten, and a missing DataType, LogicalAddress
                // or Comment attribute sets the field to an empty string.
                channel.TagName = externalInterfaceClassType.Name;
                channel.DataType =
                    externalInterfaceClassType.GetAttributeOrDefault<string>(
                        "DataType", string.Empty);
                channel.LogicalAddress =
                    externalInterfaceClassType.GetAttributeOrDefault<string>(
                        "LogicalAddress", string.Empty);
                channel.Comment =
                    externalInterfaceClassType.GetAttributeOrDefault<string>("Comment", string.Empty);
            }
        }
    }
}
