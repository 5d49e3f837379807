/*
 * A Prism event carrying an untyped object payload; it adds no members.
 */
using Microsoft.Practices.Prism.Events;

namespace ModulesInterop
{
    public class ModuleCreatedEvent : CompositePresentationEvent<object>
    {
    }
}
