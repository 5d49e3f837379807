using Microsoft.Practices.Prism.Events;

namespace ModulesInterop
{
    /// <summary>
    /// Signals that number of modules on device or modules types i changed
    /// </summary>
    public class DataChangedEvent : CompositePresentationEvent<IoCheckerModule>
    {
    }
}
