/*
 * Copies a directory tree into another directory and clears a directory's contents. CopyContentTo
 * and CopyTo call each other: for each subfolder, CopyTo creates a same-named folder under the
 * target and then copies that subfolder's contents into it, going one level deeper per call. A
 * missing source is skipped silently.
 */
namespace Dorroro.Common.Extensions
{
    using System.IO;

    public static class DirectoryInfoExtensions
    {
        public static void CopyContentTo(this DirectoryInfo source, DirectoryInfo target)
        {
            if (!source.Exists)
            {
                return;
            }

            foreach (var folder in source.EnumerateDirectories())
            {
                CopyTo(folder, target);
            }

            foreach (var file in source.EnumerateFiles())
            {
                // This resolves to the FileInfo extension, which swallows copy failures such as an
                // existing target file.
                file.CopyTo(target);
            }
        }

        public static void CopyTo(this DirectoryInfo source, DirectoryInfo target)
        {
            if (!source.Exists)
            {
                return;
            }

            var deepCopy = new DirectoryInfo(Path.Combine(target.FullName, source.Name));
            if (!deepCopy.Exists)
            {
                deepCopy.Create();
            }

            CopyContentTo(source, deepCopy);
        }

        public static void DeleteContent(this DirectoryInfo source)
        {
            if (!source.Exists)
            {
                return;
            }
            
            foreach (var folder in source.EnumerateDirectories())
            {
                try
                {
                    // Each deletion has its own try, so one failure does not stop the rest.
                    folder.Delete(recursive: true);
                }
                catch
                {
                    //ignore
                }
            }

            foreach (var file in source.EnumerateFiles())
            {
                try
                {
                    file.Delete();
                }
                catch
                {
                    //ignore
                }
            }
        }
    }
}
