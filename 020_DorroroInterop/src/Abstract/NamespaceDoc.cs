using System.Runtime.CompilerServices;

namespace Dorroro.Interop.Abstract
{
    /// <summary>
    ///     This class exists to explicitly include a class containing XML comments to the namespace,
    ///     this reduces warnings when building with GenerateDocumentationFile being set to true.
    ///     (see https://stackoverflow.com/a/1870411/111744)
    /// </summary>
    [CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}
