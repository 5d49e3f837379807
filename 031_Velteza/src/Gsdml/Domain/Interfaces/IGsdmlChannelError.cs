using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// Text of a channel diagnosis error type.
    /// </summary>
    public interface IGsdmlChannelError
    {
        string ErrorText { get; set; }

        string HelpText { get; set; }

        uint Severity { get; set; }

        IList<IGsdmlExtChannelDataItem> ExtChannelAddValueItems { get; set; }

        void AddExtChannelAddValueItem(IGsdmlExtChannelDataItem item);
    }
}
