namespace Velteza.Oms.Scanner.OmsScannerStates.Domain
{
    using System.Collections.Generic;

    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// A step of the OMS scan: does its work, then runs the steps registered after it in order.
    /// </summary>
    public abstract class OmsScannerState
    {
        private readonly List<OmsScannerState> nextStates = new List<OmsScannerState>();

        protected OmsScannerState(OmsScannerContext context)
        {
            Context = context;
        }

        public OmsScannerContext Context { get; }

        public OmsScannerState RegisterNextState(OmsScannerState nextState)
        {
            nextStates.Add(nextState);
            return nextState;
        }

        public void Process()
        {
            Run();
            foreach (var nextState in nextStates)
            {
                nextState.Process();
            }
        }

        protected abstract void Run();
    }

    /// <summary>
    /// Where an OMS scan reads: the adapter and PG/PC interface, and the factory of the modules.
    /// </summary>
    public class OmsScannerContext
    {
        public OmsScannerContext(string adapterDescription, string pgPcInterfaceAlias, IScannerDomainFactory domainFactory)
        {
            AdapterDescription = adapterDescription;
            PgPcInterfaceAlias = pgPcInterfaceAlias;
            DomainFactory = domainFactory;
        }

        public string AdapterDescription { get; }

        public string PgPcInterfaceAlias { get; }

        public IScannerDomainFactory DomainFactory { get; }
    }

    public interface IOmsScannerStateFactory
    {
        /// <summary>
        /// The scan of the controllers among <paramref name="devices"/>.
        /// </summary>
        OmsScannerState Create(IEnumerable<IScannerDevice> devices, OmsScannerContext context);
    }

    public interface IOmsDeviceScannerStateFactory
    {
        /// <summary>
        /// The scan of one controller through its interface <paramref name="controllerInterface"/>.
        /// </summary>
        OmsScannerState Create(IScannerDevice controller, IScannerInterface controllerInterface, OmsScannerContext context);
    }
}
