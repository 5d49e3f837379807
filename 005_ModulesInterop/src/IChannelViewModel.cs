/*
 * Contract for one channel of a module view model, as handed out by IModuleViewModel and
 * ISubmoduleViewModel. It adds to IModuleChannel the channel's numbering, owning module, symbol,
 * address, protocol State, comment and display flags. It also raises PropertyChanged so bound
 * views follow changes.
 */
using System.ComponentModel;

using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Utilities;



namespace ModulesInterop
{
    public interface IChannelViewModel : IModuleChannel, INotifyPropertyChanged
    {
        #region PROPERTIES

        int AbsoluteChannelNumber { get; set; }
        int ModuleIndex { get; }
        IoCheckerModule Module { get; set; }

        string ChannelIndex { get; set; }
        string ChannelSymbol { get; set; }
        string Address { get; set; }
        ProtocolChannelState State { get; set; }
        string Comment { get; set; }
        int DataIndex { get; set; }
        bool IsCollapsed { get; set; }
        bool IsOutput { get; set; }
        bool IsDisabled { get; set; }
        bool ConvertChannelIndex { get; }

        #endregion

        
        void Reset();
        IChannelViewModel ChannelDataContext { get; }
    }
}
