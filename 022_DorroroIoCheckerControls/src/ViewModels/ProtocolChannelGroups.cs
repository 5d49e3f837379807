using ModulesInterop;
using Velteza.Common.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.ComponentModel;

namespace Dorroro.IoCheckerControls.ViewModels
{
    //
    // Summary:
    //     Infrastructur.
    //     The Dorroro.IoCheckerControls.ViewModels.ProtocolChannelGroups class contains
    //     the collection of the modules with the channels for the Protocol.
    public class ProtocolChannelGroups : ViewModelBase
    {
        private ObservableCollection<ProtocolChannelGroup> groups;

        private ProtocolChannelCollection channels;

        private ListCollectionView channelsView;

        //
        // Summary:
        //     Initializes a new instance of the Dorroro.IoCheckerControls.ViewModels.ProtocolChannelGroups
        //     class.
        public ProtocolChannelGroups()
        {
            Groups = new ObservableCollection<ProtocolChannelGroup>();
            Channels = new ProtocolChannelCollection();
            ChannelsView = new ListCollectionView(Channels);
            RefreshChannels();
        }

        //
        // Summary:
        //     Gets or sets the collection of all channels.
        public ListCollectionView ChannelsView
        {
            get => channelsView;
            set
            {
                channelsView = value;
                OnPropertyChanged(nameof(ChannelsView));
            }
        }

        //
        // Summary:
        //     Gets or sets the collection of all channels.
        public ProtocolChannelCollection Channels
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
        //     Gets or sets the groups for all modules.
        public ObservableCollection<ProtocolChannelGroup> Groups
        {
            get => groups;
            set
            {
                groups = value;
                OnPropertyChanged(nameof(Groups));
            }
        }

        //
        // Summary:
        //     Gets the protocol channel group for a certain module.
        //
        // Parameters:
        //   module:
        //     The module from which the channel group will be calculated.
        //
        // Returns:
        //     The requested channel group.
        public ProtocolChannelGroup GetGroup(IoCheckerModule module)
        {
            // A group is matched by ident number and ModuleIndex. A new channel collection is
            // built on every call and replaces the group's old one in the combined list.
            ProtocolChannelGroup protocolChannelGroup = Groups.FirstOrDefault((ProtocolChannelGroup p) => p.Module.ModuleIdentNumber == module.ModuleIdentNumber && p.Module.Module.ModuleIndex == module.Module.ModuleIndex);
            ObservableCollection<IChannelViewModel> channels = GetChannels(module);
            if (protocolChannelGroup == null)
            {
                // Because the collection was just created, this call has no effect; AddCollection
                // does the registration.
                Channels.RemoveCollection(channels);
                Channels.AddCollection(channels);
                protocolChannelGroup = new ProtocolChannelGroup(module, channels);
                Groups.Add(protocolChannelGroup);
            }
            else
            {
                Channels.RemoveCollection(protocolChannelGroup.Channels);
                Channels.AddCollection(channels);
                protocolChannelGroup.Channels = channels;
            }
            return protocolChannelGroup;
        }

        //
        // Summary:
        //     Removes the protocol channel group for a certain module.
        //
        // Parameters:
        //   module:
        //     The module from which the channel group will be calculated.
        public void RemoveGroup(IoCheckerModule module)
        {
            // Matching is by instance or by ModuleIndex alone, so any group at the same index is
            // removed.
            ProtocolChannelGroup protocolChannelGroup = Groups.FirstOrDefault((ProtocolChannelGroup p) => p.Module == module || p.Module.Module.ModuleIndex == module.Module.ModuleIndex);
            if (protocolChannelGroup != null)
            {
                Channels.RemoveCollection(protocolChannelGroup.Channels);
                Groups.Remove(protocolChannelGroup);
            }
        }

        //
        // Summary:
        //     Refreshes the Dorroro.IoCheckerControls.ViewModels.ProtocolChannelGroups.ChannelsView.
        public void RefreshChannels()
        {
            ChannelsView.CommitEdit();
            ChannelsView.CommitNew();
            ObservableCollection<GroupDescription> groupDescriptions = ChannelsView.GroupDescriptions;
            // Grouping and sorting are added only once, so calling this again just refreshes the
            // view without duplicating them. Rows sort by ModuleIndex and then by
            // AbsoluteChannelNumber.
            if (groupDescriptions != null && groupDescriptions.Count == 0)
            {
                groupDescriptions.Add(new PropertyGroupDescription("Module.ModuleName"));
            }
            if (ChannelsView.SortDescriptions.Count == 0)
            {
                ChannelsView.SortDescriptions.Add(new SortDescription("Module.Module.ModuleIndex", ListSortDirection.Ascending));
                ChannelsView.SortDescriptions.Add(new SortDescription("AbsoluteChannelNumber", ListSortDirection.Ascending));
            }
            ChannelsView.Refresh();
        }

        private ObservableCollection<IChannelViewModel> GetChannels(IoCheckerModule module)
        {
            ObservableCollection<IChannelViewModel> observableCollection = new ObservableCollection<IChannelViewModel>();
            ObservableCollection<IChannelViewModel> channelData = module.ResolveModuleViewModel().GetChannelData();
            // Only the module's own live channels are used. If it has none, generated report
            // channels are used instead.
            observableCollection.AddRange(channelData.Where((IChannelViewModel p) => p.Module == module));
            ProtocolChannelCreator protocolChannelCreator = new ProtocolChannelCreator();
            if (observableCollection != null && !observableCollection.Any())
            {
                observableCollection = protocolChannelCreator.CreateChannels(module);
            }
            return observableCollection;
        }
    }
}
