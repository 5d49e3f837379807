namespace Dorroro.Domain
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// A single digital input or output bit of a module.
    /// </summary>
    public interface IDigitalChannel : IModuleChannel
    {
        #region Properties
        
        string ChannelSymbol { get; set; }

        String Address { get; set; }

        Boolean DataValue { get; set; }

        int DataIndex { get; set; }

        /// <summary>
        /// Defines the index number which is necessary to get the right description for the actual channel.
        /// </summary>        
        int DataIndexDescription { get; set; }

        int AbsoluteChannelNumber { get; set; }

        bool IsOutput { get; set; }

        /// <summary>
        /// Gets or sets the index of the channel.
        /// </summary>
        /// <value>The index of the channel.</value>
        String ChannelIndex { get; set; }

        #endregion

        #region Events

        event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
