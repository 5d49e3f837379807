namespace Dorroro.Exceptions
{
    /// <summary>
    /// A request that the network scanner could not hand on to the network; the message says why.
    /// </summary>
    public class NetscannerException : DorroroException
    {
        /// <summary>
        /// Creates the exception with the reason shown to the user.
        /// </summary>
        public NetscannerException(string message)
            : base(message)
        {
        }
    }
}
