using Microsoft.Practices.Prism.Events;

namespace ModulesInterop
{
    /// <summary>
    /// New module was connected
    /// </summary>
    public class ModuleAddedEvent : CompositePresentationEvent<IoCheckerModule>
    {
    }
}
