using System;

namespace Velteza.Domain.Exceptions
{
    /// <summary>
    /// A library the program needs is not installed or could not be loaded.
    /// </summary>
    [Serializable]
    public class LibraryMissingException : Exception
    {
        /// <summary>
        /// Creates the exception for the library <paramref name="libraryName"/>.
        /// </summary>
        public LibraryMissingException(string libraryName)
            : base($"The library \"{libraryName}\" is missing.")
        {
            LibraryName = libraryName;
        }

        /// <summary>
        /// The missing library.
        /// </summary>
        public string LibraryName { get; }
    }
}
