/*
 * Builds a Topology from a project element in three steps. It converts every Device descendant,
 * keeping only devices with at least one interface. It then converts the project's connection
 * links and finally copies tag data onto channels. The order matters because ResolveTags reads
 * channel bags that are filled while modules are converted during the device step.
 */
namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    using System;
    using System.Linq;

    using Dorroro.Core.TopologyImporters.AML.Extensions;
    using Dorroro.Core.TopologyImporters.AML.Helpers;
    using Dorroro.Domain;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.CAx.Service.Extensions;
    using Velteza.CAx.Service.Utils;
    using Velteza.Common.ConverterPattern;
    using Velteza.Common.ConverterPattern.Extensions;
    internal class TopologyConverter : AmlBaseCustomConverter<InternalElementType, Topology>
    {
        protected override string Message
        {
            get { return "Converting Topology"; }
        }

        public TopologyConverter(CustomConverters converters) : 
            base(converters) { }

        protected override Topology ConvertAmlType(InternalElementType project, Action<string> setMessage, Action cancelConversion)
        {
            var topology = new Topology
                {
                    ProjectName = project.Name,
                    IsStep7 = true
                };

            var deviceList = project
                .GetAllDescendantsOfRole(AmlRoles.Device)
                .Convert<InternalElementType, Device>(Converters, setMessage, cancelConversion)
                .Where(d => d.Interfaces.Any())
                .Cast<IDevice>()
                .ToList();

            topology.AddDevices(deviceList);

            // Only links passing IsConnectionLink become Connection objects. Tag links are handled
            // separately in ResolveTags.
            var conList = project
                .GetAllLinks()
                .Where(c => c.IsConnectionLink())
                .Convert<SystemUnitClassTypeInternalLink, Connection>(Converters, setMessage, cancelConversion)
                .ToList();

            topology.Connections.AddRange(conList); 

            ResolveTags(project);

            return topology;
        }

        private void ResolveTags(InternalElementType project)
        {
            // With no tag links, the tag tables are never scanned.
            var tagLinks = project.GetAllLinks().Where(l => l.IsTagLink()).ToList();

            if (!tagLinks.Any())
                return;

            var tagTableList = project.GetAllDescendantsOfRole(AmlRoles.TagTable).ToList();

            var channelBags = this.Converters.GetChannelBags();

            foreach (var tagLink in tagLinks)
            {
                // Side B of a tag link names the tag table by ID and the tag by name. A missing
                // table or tag leaves tag null.
                var tag = tagTableList.FirstOrDefault(tt => tt.ID == tagLink.RefPartnerSideBId())
                    ?.GetExternalInterfacesOfRole(AmlRoles.Tag).FirstOrDefault(t => string.Equals(t.Name, tagLink.RefPartnerSideBType(), StringComparison.InvariantCulture));

                // Side A gives the ID of the item holding the channel and the channel's name, both
                // compared ordinally. The first matching bag wins.
                var channel = channelBags.FirstOrDefault(c => string.Equals(c.ModuleId, tagLink.RefPartnerSideAId(), StringComparison.InvariantCulture)
                            && string.Equals(c.Channel.Name, tagLink.RefPartnerSideAType(), StringComparison.InvariantCulture))?.Channel;

                // Links that match no tag or no channel are skipped silently. Missing tag
                // attributes overwrite the channel's fields with empty strings.
                if (tag != null && channel != null)
                {
                    channel.TagName = tag.Name;
                    channel.DataType = tag.GetAttributeOrDefault("DataType", string.Empty);
                    channel.LogicalAddress = tag.GetAttributeOrDefault("LogicalAddress", string.Empty);
                    channel.Comment = tag.GetAttributeOrDefault("Comment", string.Empty);
                }
            }
        }
    }
}
