/*
 * Pairs a channel's data and quality objects and exposes them through IGsdmlChannel.
 */
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class IoChannel : IGsdmlChannel
    {
        #region Public Properties

        public ChannelData Data { get; internal set; }
        public ChannelQuality Quality { get; internal set; }

        #endregion // Public Properties

        #region Interface IGsdmlChannel

        IGsdmlChannelData IGsdmlChannel.Data
        {
            get { return this.Data; }
            // The interface setters keep the current value when given null or another
            // implementation; outside this assembly they are the only way to replace Data and
            // Quality.
            set { if (value is ChannelData) this.Data = value as ChannelData; }
        }

        IGsdmlChannelQuality IGsdmlChannel.Quality
        {
            get { return this.Quality; }
            set { if (value is ChannelQuality) this.Quality = value as ChannelQuality; }
        }

        #endregion
    }
}
