namespace Velteza.Gsdml.Domain.Factories
{
    /// <summary>
    /// One link of a chain of creators: creates the types it knows and hands the others to the next link.
    /// </summary>
    public interface IGsdmlTypeCreator
    {
        /// <summary>
        /// Creates an instance for the interface type T; throws when no link of the chain knows T.
        /// </summary>
        T Create<T>();

        /// <summary>
        /// Appends <paramref name="nextCreator"/> behind this link and returns it, so calls can be chained.
        /// </summary>
        IGsdmlTypeCreator RegisterNextCreator(IGsdmlTypeCreator nextCreator);
    }
}
