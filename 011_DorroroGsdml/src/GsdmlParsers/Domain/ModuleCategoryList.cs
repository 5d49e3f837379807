/*
 * Maps category ids to category texts with lookups that never fail. A null id is treated as an
 * empty one, and an unknown id is returned as its own text.
 */
using System.Collections.Generic;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public class ModuleCategoryList
    {
        public ModuleCategoryList()
        {
            Categories = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Categories { get; private set; }

        public string GetCategory(string categoryId)
        {
            // Replacing null with string.Empty avoids the ArgumentNullException that a Dictionary
            // throws for a null key.
            var key = string.IsNullOrEmpty(categoryId) ? string.Empty : categoryId;
            var category = string.Empty;
            if (!Categories.TryGetValue(key, out category))
            {
                category = key;
            }

            return category;
        }

        public void Add(string categoryId, string category)
        {
            // A duplicate id overwrites the earlier category instead of throwing.
            Categories[categoryId] = category;
        }
    }
}
