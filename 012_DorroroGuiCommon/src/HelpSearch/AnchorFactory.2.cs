/*
 * Produces sequential string identifiers by appending a counter to a fixed, non-empty prefix.
 */
namespace Dorroro.Gui.Common.HelpSearch
{
    using System;

    public class AnchorFactory
    {
        private readonly string name;
        private uint id;

        public AnchorFactory(string name, uint startId)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            this.name = name;
            this.id = startId;
        }

        public string CurrentAnchor
        {
            get { return string.Format("{0}{1}", this.name, this.id); }
        }

        public string GetNextAnchor()
        {
            // The post-increment returns the current value before advancing it: with prefix "a"
            // and start 0, successive calls give a0, a1, a2.
            return string.Format("{0}{1}", this.name, this.id++);
        }
    }
}
