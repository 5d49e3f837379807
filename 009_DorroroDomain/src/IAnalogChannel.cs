/*
 * Describes one analog IO channel: its current value, its addressing and numbering, and its range
 * bounds with an out-of-range flag. It also declares a parameterless SetDataValue method and
 * property change notification.
 */
namespace Dorroro.Domain
{
    using System.ComponentModel;

    public interface IAnalogChannel : IModuleChannel
    {
        #region Properties

        int AbsoluteChannelNumber { get; set; }

        string ChannelSymbol { get; set; }

        double DataValue { get; set; }

        bool IsRangeAvailable { get; set; }

        bool IsLocked { get; set; }

        double LowerBound { get; set; }

        double UpperBound { get; set; }

        string UnitName { get; set; }

        bool IsOutput { get; set; }
        
        int DataIndex { get; set; }
        
        string Address { get; set; }
        
        string ChannelIndex { get; set; }
        
        bool IsActive { get; set; }
        
        bool IsOutOfRange { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// SetDataValue takes no argument, so whatever it applies must come from the implementing
        /// object's own state.
        /// </summary>
        void SetDataValue();
        #endregion

        #region Events

        event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
