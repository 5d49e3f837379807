/*
 * Declares a Prism composite event whose payload is a boolean value.
 */
namespace Dorroro.Gui.Common.Events
{
    using Microsoft.Practices.Prism.Events;

    public class IoTestEvent : CompositePresentationEvent<bool>
    {
    }
}
