using System.Text;

using Dorroro.Domain.Gsdml;

using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Adds the values that the device file describes inside a diagnosis entry's ExtAddValue to
    /// the entry's error text.
    /// </summary>
    static class ChannelErrorTextHelper
    {
        /// <summary>
        /// Each data item of the channel error takes its bits (BitOffset, BitLength) of ExtAddValue
        /// and is added as a line "Name: value" below the error text.
        /// </summary>
        public static void ProcessExtAddValue(IScannerDiagnosticEntry entry, ChannelError errorType)
        {
            if (errorType.ExtChannelAddValueItems == null || errorType.ExtChannelAddValueItems.Count == 0)
            {
                return;
            }

            var text = new StringBuilder(entry.ErrorText);
            foreach (var item in errorType.ExtChannelAddValueItems)
            {
                var mask = item.BitLength >= 32 ? uint.MaxValue : (1u << item.BitLength) - 1;
                var value = (entry.ExtAddValue >> item.BitOffset) & mask;
                text.AppendLine().Append(item.Name).Append(": ").Append(value);
            }

            entry.ErrorText = text.ToString();
        }
    }
}
