// Small stand-in replacement of the Unity container, written for this project.
using System;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Thrown by <see cref="IUnityContainer.Resolve"/>; <see cref="Exception.InnerException"/> holds the
    /// failure that stopped the build, for instance the exception a constructor threw.
    /// </summary>
    [Serializable]
    public class ResolutionFailedException : Exception
    {
        public ResolutionFailedException(Type typeRequested, string nameRequested, string message, Exception innerException)
            : base(message, innerException)
        {
            TypeRequested = typeRequested?.FullName;
            NameRequested = nameRequested;
        }

        public string TypeRequested { get; }

        public string NameRequested { get; }
    }
}
