/*
 * Holds a single identifier string, initialized empty rather than null.
 */
namespace Dorroro.Common.Step7Import
{
    public class Step7Connection
    {
        public string ID { get; set; }

        public Step7Connection()
        {
            ID = string.Empty;
        }
    }
}
