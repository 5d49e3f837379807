/*
 * Declares a Prism composite event whose payload is an untyped object.
 */
namespace Dorroro.Gui.Common.Events
{
    using Microsoft.Practices.Prism.Events;

    public class ShowUnifiedExportDialogEvent : CompositePresentationEvent<object>
    {
    }
}
