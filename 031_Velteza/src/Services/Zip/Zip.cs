using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Velteza.Services.Zip
{
    /// <summary>
    /// Packs files into a zip archive.
    /// </summary>
    public static class Zip
    {
        /// <summary>
        /// Writes <paramref name="files"/> into the archive <paramref name="zipFilePath"/>. Entries are named by their
        /// path below <paramref name="baseDirectory"/> (files outside it by their name), or only by their name when
        /// <paramref name="flattenPaths"/> is set. An existing archive is replaced when <paramref name="overwrite"/> is set,
        /// else the files are added to it. Missing files are skipped; files in use by others are read as they are.
        /// </summary>
        public static void ZipFiles(IEnumerable<string> files, string zipFilePath, bool flattenPaths, bool overwrite, string baseDirectory)
        {
            if (string.IsNullOrEmpty(zipFilePath))
                throw new ArgumentNullException(nameof(zipFilePath));

            var directory = Path.GetDirectoryName(Path.GetFullPath(zipFilePath));
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            var mode = overwrite || !File.Exists(zipFilePath) ? FileMode.Create : FileMode.Open;
            var root = string.IsNullOrEmpty(baseDirectory) ? null : Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var stream = new FileStream(zipFilePath, mode, FileAccess.ReadWrite))
            using (var archive = new ZipArchive(stream, mode == FileMode.Create ? ZipArchiveMode.Create : ZipArchiveMode.Update))
            {
                foreach (var file in files ?? new string[0])
                {
                    if (string.IsNullOrEmpty(file) || !File.Exists(file))
                        continue;

                    var fullPath = Path.GetFullPath(file);
                    var entryName = !flattenPaths && root != null && fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                        ? fullPath.Substring(root.Length)
                        : Path.GetFileName(fullPath);
                    entryName = entryName.Replace(Path.DirectorySeparatorChar, '/');
                    if (!names.Add(entryName))
                        continue;

                    if (mode == FileMode.Open)
                        archive.GetEntry(entryName)?.Delete();

                    var entry = archive.CreateEntry(entryName, CompressionLevel.Optimal);
                    entry.LastWriteTime = File.GetLastWriteTime(fullPath);
                    using (var source = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var target = entry.Open())
                    {
                        source.CopyTo(target);
                    }
                }
            }
        }
    }
}
