/*
 * Plain holder for a Step 7 wiring type's class, name and id, all starting as empty strings rather
 * than null.
 */
namespace Dorroro.Common.Step7Import
{
    public class Step7WiringType
    {
        public string Class { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }

        public Step7WiringType()
        {
            Name = string.Empty;
            Class = string.Empty;
            Id = string.Empty;
        }
    }
}
