/*
 * Holds value items in insertion order and finds them by ID. A lookup returns a new empty
 * ValueItem instead of null when the ID is absent.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public class ParameterValueList
    {
        public ParameterValueList()
        {
            Items = new List<ValueItem>();
        }

        public List<ValueItem> Items { get; private set; }

        public ValueItem GetValueItem(string id)
        {
            // The first item with a matching ID wins, since Add does not reject duplicates.
            var item = Items.FirstOrDefault(p => p.ID == id);
            if (item != null)
            {
                return item;
            }

            return new ValueItem();
        }

        public void Add(ValueItem item)
        {
            Items.Add(item);
        }

        public bool ContainsKey(string valueItemTarget)
        {
            // Uses the same ID comparison as GetValueItem, so callers can tell a real match apart
            // from the empty fallback.
            return Items.Any(p => p.ID == valueItemTarget);
        }
    }
}
