namespace Dorroro.IoCheckerApplication.Events
{
    using Prism.Events;

    /// <summary>
    /// Represents the event of show error messages.
    /// </summary>
    public class IoTestShowErrorMessageEvent : PubSubEvent<IoTestMessageEventArgs>
    {
    }
}
