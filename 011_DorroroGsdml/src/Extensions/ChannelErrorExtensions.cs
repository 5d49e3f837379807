/*
 * Null-tolerant helpers for channel diagnostics: one turns a missing text id into an empty string,
 * two return the first diagnostic entry matching an error type, and for profile entries also an
 * API.
 */
using System.Linq;
using Dorroro.Gsdml;

namespace Dorroro.Gsdml.Extensions
{
    public static class ChannelErrorExtensions
    {
        public static string ValidateChannelDataTextId(this string textId)
        {
            if (!string.IsNullOrEmpty(textId))
                return textId;

            return string.Empty;
        }

        public static ChannelDiagItemT GetChannelItem(this ChannelDiagItemT[] items, ushort errorType)
        {
            // Returns null when no entry has the error type.
            return items.FirstOrDefault(p => p.ErrorType == errorType);
        }

        public static ProfileChannelDiagItemT GetProfileChannelItem(this ProfileChannelDiagItemT[] items, ushort errorType, uint api)
        {
            return items.FirstOrDefault(p => p.ErrorType == errorType && p.API == api);
        }
    }

}
