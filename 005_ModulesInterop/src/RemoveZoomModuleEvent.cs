using Microsoft.Practices.Prism.Events;
using ModulesInterop.ModuleTemplates.ModuleZoomContainer;

namespace ModulesInterop
{
    /// <summary>
    /// Resets zoom module container
    /// </summary>
    public class RemoveZoomModuleEvent : CompositePresentationEvent<ZoomContainerModel>
    {
    }
}
