/*
 * Declares an INI file writer: OpenFile reports success for a path through a Result, and the other
 * members write section titles, comments and string, bool, int, double or hex values.
 */
using Velteza.Common.Base;

namespace Dorroro.IoCheckerApplication
{
    public interface IIniFile
    {
        void CloseFile();

        Result OpenFile(string filePath);

        void WriteSectionTitle(string value);

        void WriteComment(string value);

        void FlushBuffer();

        void SetValue(string section, string key, string value);

        void SetValue(string section, string key, bool value);

        void SetValue(string section, string key, int value);

        void SetValue(string section, string key, double value);

        /// <summary>
        /// The hex overloads take either int or uint, plus a byteNr argument.
        /// </summary>
        void SetHexValue(string section, string key, int value, int byteNr);
        void SetHexValue(string section, string key, uint value, int byteNr);
    }
}
