using System.Threading;

namespace Dorroro.Scanner.Infrastructure
{
    /// <summary>
    /// Hands out increasing request ids, safe across threads; the first id is 1.
    /// </summary>
    public class NumberGenerator
    {
        private int lastId;

        public uint NextId => unchecked((uint)Interlocked.Increment(ref lastId));
    }
}
