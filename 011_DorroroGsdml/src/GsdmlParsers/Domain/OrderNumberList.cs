/*
 * Keeps order numbers in insertion order, without duplicates.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public class OrderNumberList
    {
        public OrderNumberList()
        {
            Items = new List<string>();
        }

        public List<string> Items { get; private set; }

        public void Add(string orderNumber)
        {
            // Contains compares strings ordinally, so two numbers that differ only in case are
            // both kept.
            if (!Items.Contains(orderNumber))
            {
                Items.Add(orderNumber);
            }
        }

        public List<string> ConvertOrderNumbers()
        {
            // ToList returns a new list, so callers that change it leave Items untouched.
            return Items.ToList();
        }
    }
}
