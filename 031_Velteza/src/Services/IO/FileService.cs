using System;
using System.IO;
using Velteza.Common.Base;

namespace Velteza.Services.IO
{
    /// <summary>
    /// File helpers.
    /// </summary>
    public static class FileService
    {
        /// <summary>
        /// Deletes the file when it exists; fails with the system's message when it cannot be deleted.
        /// </summary>
        public static Result DeleteIfExists(string filePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                    File.Delete(filePath);

                return Result.Ok();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return Result.Fail(e.Message);
            }
        }
    }
}
