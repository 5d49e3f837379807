/*
 * View models naming the channel or channels a module parameter belongs to.
 * ParameterChannelIdentifier holds a description, an index and an optional channel view model.
 * ParameterChannelIdentifiers joins a list of identifiers into comma-separated ChannelDescription
 * and ChannelIndex texts, falling back to its own stored strings while the list is empty. Reading
 * ChannelDescription also subscribes weakly to each identifier and its channel, so later symbol or
 * channel changes raise ChannelDescription again; Clear removes those subscriptions.
 */
using System.Linq;
using System.Windows;
using Velteza.Common.ViewModels;
using ModulesInterop;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    public class ParameterChannelIdentifier : ViewModelBase
	{
        private string channelDescription;
        private int channelIndex;
        private IChannelViewModel channelViewModel;
        /// <summary>
        /// Gets or sets the channel description
        /// </summary>
        public string ChannelDescription
		{
			get { return channelDescription; }
			set { channelDescription = value; OnPropertyChanged("ChannelDescription"); }
		}

		/// <summary>
		/// Gets or sets the channel index
		/// </summary>
		public int ChannelIndex
		{
			get { return this.channelIndex; }
			set
            {
                this.channelIndex = value;
                this.OnPropertyChanged("ChannelIndex");
            }
		}

        public IChannelViewModel ChannelViewModel
        {
            get { return this.channelViewModel; }
            set
            {
                this.channelViewModel = value;
                this.OnPropertyChanged("ChannelViewModel");
            }
        }

        /// <summary>
        /// Setting through the property raises a ChannelViewModel change notification.
        /// </summary>
        internal void Clear()
        {
            this.ChannelViewModel = null;
        }
    }

    /// <summary>
    /// View model for module parameter channel identifier.
    /// Can be a list of parameter channel identifiers.
    /// </summary>
    public class ParameterChannelIdentifiers : ViewModelBase
    {
		string channelDescription;
        string channelIndex;

        /// <summary>
        /// Starts with no identifiers, so both texts read back as empty strings until identifiers
        /// are added or the texts are set.
        /// </summary>
        public ParameterChannelIdentifiers()
        {
            Identifiers = new System.Collections.Generic.List<ParameterChannelIdentifier>();
            ChannelIndex = string.Empty;
            ChannelDescription = string.Empty;
        }

		/// <summary>
		/// Gets or sets the module parameter channel description
		/// </summary>
		public string ChannelDescription
		{
            // Any exception while composing, including one from a null Identifiers list, falls
            // back to the stored field.
            get
			{
                try
                {
                    return Identifiers.Any() ? CreateDescription() : channelDescription;
                    }
                catch (System.Exception)
                {
            }

                return channelDescription;
            }
			// The stored value is returned only while Identifiers is empty or composing fails, but
			// setting it always raises a change.
			set { channelDescription = value; OnPropertyChanged("ChannelDescription"); }
		}

		/// <summary>
		/// Gets or sets the module parameter channel identifiers
		/// </summary>
		public System.Collections.Generic.IList<ParameterChannelIdentifier> Identifiers { get; set; }

        /// <summary>
        /// Gets or sets the module parameter channel index
        /// </summary>
        public string ChannelIndex
		{
            get
            {
                try
                {
                    return Identifiers.Any() ? CreateChannelIndex() : channelIndex;
                    }
                catch (System.Exception)
                {
                        }

                return channelIndex;
            }
			set { channelIndex = value; OnPropertyChanged("ChannelIndex"); }
		}

        /// <summary>
        /// Example: an identifier whose channel has index 3 and symbol "TempIn", followed by one
        /// without a channel described as "Ch 5", gives "3 - TempIn, Ch 5". A channel without a
        /// symbol contributes its index alone.
        /// </summary>
        private string CreateDescription()
        {
            string description = string.Empty;
            foreach (var item in Identifiers)
            {
                // Removing before adding keeps one subscription per source, although this getter
                // runs on every read. The identifier is watched even without a channel, so a
                // channel assigned later is announced.
                WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler(item, "PropertyChanged", ValuePropertyChanged);
                WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(item, "PropertyChanged", ValuePropertyChanged);

                if (item.ChannelViewModel != null)
                {
                    WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler(item.ChannelViewModel, "PropertyChanged", ValuePropertyChanged);
                    WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(item.ChannelViewModel, "PropertyChanged", ValuePropertyChanged);

                    if (!string.IsNullOrEmpty(item.ChannelViewModel.ChannelSymbol))
            {
                        description += item.ChannelViewModel.ChannelIndex + " - " + item.ChannelViewModel.ChannelSymbol;
                    }
                    else
                    {
                        description += item.ChannelViewModel.ChannelIndex;
                    }


                }
                else
                {
                    description += item.ChannelDescription;
                }

                if(Identifiers.Last() != item)
                {
                    description += ", ";
                }
            }

            return description;
        }

        /// <summary>
        /// Uses the channel's absolute number when a channel is set, otherwise the identifier's own
        /// index; for example "12, 3". Unlike CreateDescription it subscribes to nothing, and
        /// ValuePropertyChanged never raises ChannelIndex.
        /// </summary>
        private string CreateChannelIndex()
        {
            string channelIndex = string.Empty;
            foreach (var item in Identifiers)
            {
                if (item.ChannelViewModel != null)
                {
                    channelIndex += item.ChannelViewModel.AbsoluteChannelNumber.ToString();
                }
                else
                {
                    channelIndex += item.ChannelIndex.ToString();
                }


                if (Identifiers.Last() != item)
                {
                    channelIndex += ", ";
                }
            }

            return channelIndex;
        }

        /// <summary>
        /// ChannelSymbol arrives from a channel view model and ChannelViewModel from an identifier;
        /// both alter the composed description.
        /// </summary>
        private void ValuePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "ChannelSymbol" || e.PropertyName == "ChannelViewModel")
            {
                OnPropertyChanged("ChannelDescription");
            }
        }

        /// <summary>
        /// Handlers are removed before item.Clear, so the ChannelViewModel change it raises does
        /// not reach ValuePropertyChanged. The channel must also be read before Clear sets it to
        /// null, or its handler could not be removed.
        /// </summary>
        internal void Clear()
        {
            foreach(var item in Identifiers)
            {
                WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler(item.ChannelViewModel, "PropertyChanged", ValuePropertyChanged);
                WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler(item, "PropertyChanged", ValuePropertyChanged);
                item.Clear();
            }
        }
    }
}
