using Velteza.Common.Base;

namespace Velteza.Services.Interfaces
{
    /// <summary>
    /// Named options of the program, kept in one file.
    /// </summary>
    public interface IOptionsManagerV2
    {
        /// <summary>
        /// Full path of the options file.
        /// </summary>
        string OptionsFilePath { get; }

        /// <summary>
        /// Reads an option as <typeparamref name="T"/>; fails when it is missing or not readable as that type.
        /// </summary>
        Result<T> GetOptionValue<T>(string key);

        /// <summary>
        /// Stores an option; saves the file unless <paramref name="save"/> is false.
        /// </summary>
        void SetOptionValue<T>(string key, T value, bool save = true);

        /// <summary>
        /// Writes all options to the options file.
        /// </summary>
        Result SaveOptions();

        /// <summary>
        /// Reads the options file, replacing the options in memory.
        /// </summary>
        Result LoadOptions();
    }
}
