/*
 * Declares a Prism composite event whose payload is a string.
 */
namespace Dorroro.Gui.Common.Events
{
    using Microsoft.Practices.Prism.Events;

    public class ChangeIconEvent : CompositePresentationEvent<string>
    {
    }
}
