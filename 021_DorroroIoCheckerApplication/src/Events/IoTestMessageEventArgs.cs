namespace Dorroro.IoCheckerApplication.Events
{
    using Prism.Events;

    /// <summary>
    /// Represents the <see cref="IoTestShowErrorMessageEvent"/> arguments.
    /// </summary>
    public class IoTestMessageEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestMessageEventArgs"/> class.
        /// </summary>
        /// <param name="title">The title of the error message.</param>
        /// <param name="message">The message of the error message.</param>
        /// <param name="checkApi">Check the error message depending on the given api in property windows.</param>
        public IoTestMessageEventArgs(string title, string message, bool checkApi = true)
        {
            // Immutable once built, so one instance can be handed to all subscribers of a Prism
            // event.
            this.Title = title;
            this.Message = message;
            // Defaults to true, so callers must pass false explicitly to skip the API check.
            this.CheckApi = checkApi;
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; }

        /// <summary>
        /// Gets a value indicating whether check API.
        /// </summary>
        /// <value>
        ///   <c>true</c> if check API; otherwise, <c>false</c>.
        /// </value>
        public bool CheckApi { get; }
    }
}
