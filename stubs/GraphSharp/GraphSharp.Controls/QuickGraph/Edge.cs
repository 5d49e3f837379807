// Small stand-in replacement of the QuickGraph library, written for this project.
namespace QuickGraph
{
    /// <summary>
    /// A directed edge from <see cref="Source"/> to <see cref="Target"/>.
    /// </summary>
    public interface IEdge<TVertex>
    {
        TVertex Source { get; }

        TVertex Target { get; }
    }

    /// <summary>
    /// An edge whose ends are fixed when it is made.
    /// </summary>
    public class Edge<TVertex> : IEdge<TVertex>
    {
        public Edge(TVertex source, TVertex target)
        {
            Source = source;
            Target = target;
        }

        public TVertex Source { get; }

        public TVertex Target { get; }

        public override string ToString()
        {
            return Source + "->" + Target;
        }
    }
}
