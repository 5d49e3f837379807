/*
 * Collects a submodule's input and output data items and channels and adapts them to IGsdmlIoData.
 * The interface getters hand out fresh list copies, so the stored lists change through the
 * interface only via the four Add range methods, which keep just the concrete types. Equality and
 * hashing look only at the Input and Output items, in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class IoData : IGsdmlIoData
    {
        public IoData()
        {
            Input = new List<DataItem>();
            Output = new List<DataItem>();
            InputChannels = new List<IoChannel>();
            OutputChannels = new List<IoChannel>();
        }

        #region Public Properties

        /// <summary>
        /// Lengths and sizes are plain values; nothing here derives them from the item lists or
        /// checks them against those lists.
        /// </summary>
        public int IOPS_Length { get; set; }
        public int IOCS_Length { get; set; }
        public IList<DataItem> Input { get; set; }
        public IList<DataItem> Output { get; set; }
        public int InputDataSize { get; set; }
        public int OutputDataSize { get; set; }
        public IList<IoChannel> InputChannels { get; set; }
        public IList<IoChannel> OutputChannels { get; set; }

        #endregion // Public Properties

        #region Interface IGsdmlIoData

        IList<IGsdmlDataItem> IGsdmlIoData.Input
        {
            // Cast plus ToList builds a new list on each read, so adding to the returned list
            // leaves Input unchanged.
            get { return Input.Cast<IGsdmlDataItem>().ToList(); }
        }

        IList<IGsdmlDataItem> IGsdmlIoData.Output
        {
            get { return Output.Cast<IGsdmlDataItem>().ToList(); }
        }

        IList<IGsdmlChannel> IGsdmlIoData.InputChannels
        {
            get { return InputChannels.Cast<IGsdmlChannel>().ToList(); }
        }

        IList<IGsdmlChannel> IGsdmlIoData.OutputChannels
        {
            get { return OutputChannels.Cast<IGsdmlChannel>().ToList(); }
        }

        public void AddInputRange(IList<IGsdmlDataItem> addedRange)
        {
            // Items that are not DataItem, including null entries, are skipped; a null list throws
            // NullReferenceException from the foreach.
            foreach (var item in addedRange)
            {
                if (item is DataItem) Input.Add(item as DataItem);
            }
        }
        public void AddOutputRange(IList<IGsdmlDataItem> addedRange)
        {
            foreach (var item in addedRange)
            {
                if (item is DataItem) Output.Add(item as DataItem);
            }
        }

        public void AddInputChannelsRange(IList<IGsdmlChannel> addedRange)
        {
            foreach (var item in addedRange)
            {
                if (item is IoChannel) InputChannels.Add(item as IoChannel);
            }
        }

        public void AddOutputChannelsRange(IList<IGsdmlChannel> addedRange)
        {
            foreach (var item in addedRange)
            {
                if (item is IoChannel) OutputChannels.Add(item as IoChannel);
            }
        }
        #endregion // Interface IGsdmlIoData

        #region System.Object
        public override bool Equals(object obj)
        {
            var other = obj as IoData;

            if (other == null)
            {
                return false;
            }

            // Compares items with their own Equals, position by position: inputs [a, b] and [b, a]
            // are unequal. Sizes, lengths and channels take no part.
            return this.Input.SequenceEqual(other.Input) && this.Output.SequenceEqual(other.Output);
        }

        /// <summary>
        /// Combines the hash codes of the Input and Output items in order, so two IoData that are
        /// Equal hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-add wrap instead of throwing; for example, sequence
            // hashes 10 and 5 give 33*10+5 = 335.
            return unchecked(33*Dorroro.Utilities.Extensions.CollectionExtensions.SequenceHashCode(Input) + Dorroro.Utilities.Extensions.CollectionExtensions.SequenceHashCode(Output));
        }
        #endregion // System.Object
    }
}
