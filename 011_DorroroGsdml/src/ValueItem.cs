/*
 * Id and help start empty; the assignment list is created once and, with a private setter, can be
 * filled but not replaced.
 */
using System.Collections.Generic;

namespace Dorroro.Gsdml
{
    public class ValueItem
    {
        public ValueItem()
        {
            this.ID = string.Empty;
            this.Help = string.Empty;
            this.Assignments = new List<Assignment>();
        }

        public string ID { get; set; }

        public string Help { get; set; }

        public List<Assignment> Assignments { get; private set; }
    }
}
