namespace Dorroro.Gui.Common.Events
{
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// True - enabled, False- disabled.
    /// </summary>
    public class ProfiEnergyModuleEvent : CompositePresentationEvent<bool> //True - enabled, False- disabled
    {
    }
}
