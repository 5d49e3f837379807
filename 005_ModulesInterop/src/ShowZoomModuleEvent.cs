using Microsoft.Practices.Prism.Events;
using ModulesInterop.ModuleTemplates.ModuleZoomContainer;

namespace ModulesInterop
{
    /// <summary>
    /// Event fired on show zoom module click, activates zoomed module container control shows the zoomed module
    /// </summary>
    public class ShowZoomModuleEvent : CompositePresentationEvent<bool>
    {
    }
}
