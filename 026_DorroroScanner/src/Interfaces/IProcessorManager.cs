/*
 * Gives access to the read-implicit processor through a get-only property.
 */
namespace Dorroro.Scanner.Interfaces {
    using Dorroro.Scanner.Infrastructure;

    public interface IProcessorManager {
        ReadImplicitProcessor ReadImplicit { get; }
    }
}
