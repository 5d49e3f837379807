/*
 * Holds the ReadImplicitProcessor passed to its constructor and exposes it through the read-only
 * ReadImplicit property.
 */
using Dorroro.Scanner.Interfaces;

namespace Dorroro.Scanner.Infrastructure
{
    public class ProcessorManager : IProcessorManager
    {
        public ProcessorManager(ReadImplicitProcessor readImplicitProcessor)
        {
            ReadImplicit = readImplicitProcessor;
        }

        public ReadImplicitProcessor ReadImplicit { get; private set; }
    }
}
