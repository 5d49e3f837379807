using System.IO;

namespace Velteza.Services.IO
{
    /// <summary>
    /// File helpers.
    /// </summary>
    public static class FileService
    {
        /// <summary>
        /// Deletes the file when it exists; returns true when a file was deleted.
        /// </summary>
        public static bool DeleteIfExists(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return false;

            File.Delete(filePath);
            return true;
        }
    }
}
