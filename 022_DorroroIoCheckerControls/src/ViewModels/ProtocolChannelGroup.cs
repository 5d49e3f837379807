using ModulesInterop;
using Velteza.Common.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorroro.IoCheckerControls.ViewModels
{
    //
    // Summary:
    //     Infrastructur.
    //     Contains the module and the channels for one module.
    public class ProtocolChannelGroup : ViewModelBase
    {
        private IoCheckerModule module;

        private ObservableCollection<IChannelViewModel> channels;

        //
        // Summary:
        //     Initializes a new instance of the Dorroro.IoCheckerControls.ViewModels.ProtocolChannelGroup
        //     class.
        //
        // Parameters:
        //   module:
        //     The module where the group are created from.
        //
        //   protocolChannels:
        //     The channels which are attached to the module.
        public ProtocolChannelGroup(IoCheckerModule module, ObservableCollection<IChannelViewModel> protocolChannels)
        {
            Module = module;
            Channels = protocolChannels;
        }

        //
        // Summary:
        //     Gets or sets the module for these channels.
        public IoCheckerModule Module
        {
            get => module;
            set
            {
                module = value;
                OnPropertyChanged(nameof(Module));
            }
        }

        //
        // Summary:
        //     Gets or sets the channels which are associated with the selected module.
        public ObservableCollection<IChannelViewModel> Channels
        {
            get => channels;
            set
            {
                channels = value;
                OnPropertyChanged(nameof(Channels));
            }
        }

        //
        // Summary:
        //     Gets a channel by its absolute number.
        //
        // Parameters:
        //   absoluteChannelNumber:
        //     The absolute channel number is the channel number of all modules channels.
        //
        // Returns:
        //     Returns the channel for the absolute channel number.
        public IChannelViewModel GetChannel(int absoluteChannelNumber)
        {
            return Channels.FirstOrDefault((IChannelViewModel p) => p.AbsoluteChannelNumber == absoluteChannelNumber);
        }
    }
}
