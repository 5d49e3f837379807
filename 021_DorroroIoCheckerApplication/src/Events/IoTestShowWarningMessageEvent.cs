namespace Dorroro.IoCheckerApplication.Events
{
    using Prism.Events;

    /// <summary>
    /// Represents the event of show warning messages.
    /// </summary>
    public class IoTestShowWarningMessageEvent : PubSubEvent<IoTestMessageEventArgs>
    {
    }
}
