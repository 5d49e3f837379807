/*
 * Copies a file into a directory under its own name, doing nothing if the source is missing and
 * swallowing any copy error, including an existing target.
 */
namespace Dorroro.Common.Extensions
{
    using System.IO;

    public static class FileInfoExtensions
    {
        public static void CopyTo(this FileInfo file, DirectoryInfo targetDir)
        {
            if (!file.Exists)
            {
                return;
            }

            try
            {
                file.CopyTo(Path.Combine(targetDir.FullName, file.Name));
            }
            catch
            {
                // ignored
            }
        }
    }
}
