namespace Dorroro.IoCheckerApplication.Events
{
    using Prism.Events;

    /// <summary>
    /// Represents the event of show info messages.
    /// </summary>
    public class IoTestShowInfoMessageEvent : PubSubEvent<IoTestMessageEventArgs>
    {
    }
}
