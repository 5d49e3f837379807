namespace Velteza.Gsdml.Domain.Factories
{
    /// <summary>
    /// Gives the chain of creators with which the parser creates the host's domain objects.
    /// </summary>
    public interface IGsdmlDomainFactory
    {
        IGsdmlTypeCreator Create();
    }
}
