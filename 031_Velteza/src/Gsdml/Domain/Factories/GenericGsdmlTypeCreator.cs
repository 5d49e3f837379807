using System;

namespace Velteza.Gsdml.Domain.Factories
{
    /// <summary>
    /// Creates <typeparamref name="TImplementation"/> when <typeparamref name="TInterface"/> is asked for.
    /// </summary>
    public class GenericGsdmlTypeCreator<TInterface, TImplementation> : IGsdmlTypeCreator
        where TImplementation : TInterface, new()
    {
        private IGsdmlTypeCreator nextCreator;

        public T Create<T>()
        {
            // Only an exact match of TInterface counts. Asking for TImplementation or a base type
            // passes the request down the chain.
            if (typeof(T) == typeof(TInterface))
            {
                return (T)(object)new TImplementation();
            }

            if (nextCreator == null)
            {
                throw new InvalidOperationException("No creator is registered for " + typeof(T).FullName);
            }

            return nextCreator.Create<T>();
        }

        /// <summary>
        /// Returns the next creator so that links chain, as in
        /// a.RegisterNextCreator(b).RegisterNextCreator(c). Calling again replaces the link.
        /// </summary>
        public IGsdmlTypeCreator RegisterNextCreator(IGsdmlTypeCreator nextCreator)
        {
            this.nextCreator = nextCreator;
            return nextCreator;
        }
    }
}
