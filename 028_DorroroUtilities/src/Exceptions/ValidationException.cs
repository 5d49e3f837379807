namespace Dorroro.Exceptions
{
    /// <summary>
    /// Input that breaks a rule, such as a device name that cannot be converted; the message says
    /// why.
    /// </summary>
    public class ValidationException : DorroroException
    {
        /// <summary>
        /// Creates the exception with the reason shown to the user.
        /// </summary>
        public ValidationException(string message)
            : base(message)
        {
        }
    }
}
