namespace Velteza.Oms.Scanner.OmsScannerStates.States
{
    using Velteza.Oms.Scanner.OmsScannerStates.Domain;

    /// <summary>
    /// The root of a scan: runs the controllers' chains in the order they were registered.
    /// </summary>
    public class StartState : OmsScannerState
    {
        public StartState(OmsScannerContext context)
            : base(context)
        {
        }

        protected override void Run()
        {
        }
    }
}
