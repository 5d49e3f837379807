/*
 * Keeps graphic items in insertion order and finds them by ID with linear scans that return the
 * first match; GetGraphicPath and GetDefaultGraphicPath turn a lookup into an image path, or an
 * empty string when nothing is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public class GraphicList
    {
        public GraphicList()
        {
            Items = new List<GraphicItem>();
        }

        public List<GraphicItem> Items { get; private set; }

        public GraphicItem GetGraphicItem(string id)
        {
            // Exact, case-sensitive comparison, unlike TryGetValue; returns null when no ID
            // matches.
            return Items.FirstOrDefault(p => p.ID == id);
        }

        public void Add(GraphicItem item)
        {
            // There is no duplicate check, so an item whose ID repeats an earlier one is never
            // returned by lookups.
            Items.Add(item);
        }

        public void Add(string id, string graphicFile)
        {
            var graphicItem = new GraphicItem(id, graphicFile);
            Add(graphicItem);
        }

        public bool TryGetValue(string graphicItemTarget, out GraphicItem graphics)
        {
            // Case-insensitive invariant match, so a target of "ICON" finds an item whose ID is
            // "icon".
            graphics = Items.FirstOrDefault(p => p.ID.Equals(graphicItemTarget, StringComparison.InvariantCultureIgnoreCase));
            return graphics != null;
        }

        public string GetDefaultGraphicPath()
        {
            var graphicItem = Items.FirstOrDefault();
            var graphicPath = string.Empty;
            if (graphicItem != null)
            {
                graphicPath = graphicItem.ImagePath;
            }
            return graphicPath;
        }

        public Dictionary<string, GraphicItem> ConvertGraphicList()
        {
            // Throws if two items share an ID, because Add allows duplicates.
            return Items.ToDictionary(p => p.ID);
        }

        public string GetGraphicPath(string graphicItemTarget)
        {
            var graphicPath = String.Empty;
            GraphicItem graphicItem;
            if (this.TryGetValue(graphicItemTarget, out graphicItem))
            {
                graphicPath = graphicItem.ImagePath;
            }

            return graphicPath;
        }
    }
}
