namespace Dorroro.Domain.TopologyUtils
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using Velteza.Gsdml.Profiles.Utils;

    using DomainGsdml = Dorroro.Domain.Gsdml;

    /// <summary>
    /// Turns the subslot and virtual submodule items of the Dorroro.Gsdml manager into the GSDML
    /// items a module holds. Each item converts once, so the same source item always gives the
    /// same module item (selections and comparisons by reference keep working).
    /// </summary>
    public static class GsdmlItemConversions
    {
        /// <summary>
        /// Keyed by the source item's reference. An entry lives only as long as its source item,
        /// and GetValue builds the value at most once per key, even across threads.
        /// </summary>
        private static readonly ConditionalWeakTable<object, object> Converted = new ConditionalWeakTable<object, object>();

        public static List<DomainGsdml.UseableSubmoduleItem> ToDomainItems(this IEnumerable<Dorroro.Gsdml.UseableSubmoduleItem> items)
        {
            return items.Select(ToDomainItem).ToList();
        }

        public static DomainGsdml.UseableSubmoduleItem ToDomainItem(this Dorroro.Gsdml.UseableSubmoduleItem item)
        {
            // A cached item keeps what its source held at its first conversion; later changes to
            // the source do not reach it. Lists and sets are copied. AllowedInSubSlots must be
            // non-null, while FixedInSubslots may be null.
            return item == null ? null : (DomainGsdml.UseableSubmoduleItem)Converted.GetValue(item, _ => new DomainGsdml.UseableSubmoduleItem
            {
                SubmoduleItemTarget = item.SubmoduleItemTarget,
                AllowedInSubslots = item.AllowedInSubslots.ToList(),
                UsedInSubslots = item.UsedInSubslots.ToList(),
                Submodule = item.Submodule == null ? null : new DomainGsdml.GsdmlSubmodule
                {
                    IsUseableSubmodule = true,
                    Id = item.Submodule.Id,
                    TextId = item.Submodule.TextId,
                    Name = item.Submodule.Name,
                    SubmoduleIdentNumber = item.Submodule.SubmoduleIdentNumber,
                    SubslotNumber = item.Submodule.SubslotNumber,
                    FixedInSubslots = new HashSet<int>(item.Submodule.FixedInSubslots ?? new HashSet<int>()),
                    AllowedInSubSlots = new HashSet<int>(item.Submodule.AllowedInSubSlots)
                }
            });
        }

        public static List<DomainGsdml.VirtualSubmoduleItems> ToDomainItems(this IEnumerable<Dorroro.Gsdml.VirtualSubmoduleItems> items)
        {
            return items.Select(item => (DomainGsdml.VirtualSubmoduleItems)Converted.GetValue(item, _ => new DomainGsdml.VirtualSubmoduleItems(item.Id, item.OrderNumber, item.ModuleName, item.SubmoduleIdentNumber)
            {
                Items = item.Items.Select(i => new DomainGsdml.VirtualSubmoduleItem(i.Id, i.OrderNumber, i.ModuleName, i.SubmoduleIdentNumber, ProfileValueUtils.ParseValueList(i.FixedInSubslots))).ToList()
            })).ToList();
        }
    }
}
