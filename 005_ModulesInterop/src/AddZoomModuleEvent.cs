using Microsoft.Practices.Prism.Events;
using ModulesInterop.ModuleTemplates.ModuleZoomContainer;

namespace ModulesInterop
{
    /// <summary>
    /// Zoom module to zoomedModuleContainer control
    /// </summary>
    public class AddZoomModuleEvent : CompositePresentationEvent<ZoomContainerModel>
    {
    }
}
