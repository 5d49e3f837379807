/*
 * Turns a set of single bits taken from a data item's raw bytes into one scaled number, and
 * exposes it as a double and as a culture-formatted string for binding. The constructor subscribes
 * weakly to the data item's PropertyChanged event and to the module's RemoveHandlers event, then
 * reads the current value once. Each later "Value" change re-runs UpdateValue, which gathers the
 * bits into a BitArray, packs it into an int and scales it. The RemoveHandlers event drops both
 * subscriptions, after which the value is no longer refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Dorroro.Domain.Utils;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common.LanguageManagement;
using Dorroro.Gui.Common.ViewModels;
namespace ModulesInterop.ModuleTemplates.MotorStarterModule.ViewModels
{
    public class MotorStarterCurrentItems : ViewModelBase
    {
        private double dataValue;
        private readonly List<BitDataItem> bitDataItems;
        private DataItem dataItem;
        private IoCheckerModule module;
        /// <summary>
        /// Divisor for the raw bit value after it is multiplied by 100: a raw value of 8 gives 8 *
        /// 100 / 32 = 25.0.
        /// </summary>
        private static readonly int CurrentMultiplier = 32;
        /// <summary>
        /// Set for the length of UpdateValue so that any "Value" notification raised while it runs
        /// does not start a nested update.
        /// </summary>
        private bool lockUpdate;

        public MotorStarterCurrentItems(DataItem dataItem, List<BitDataItem> bitDataItems, IoCheckerModule module)
        {
            this.bitDataItems = bitDataItems;
            Module = module;
            DataItem = dataItem;
            // The handler is registered before the first UpdateValue, so a change arriving right
            // after construction is not missed.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(DataItem, "PropertyChanged", ValuePropertyChanged);
            UpdateValue(false);
            WeakEventManager<IoCheckerModule, EventArgs>.AddHandler(Module, "RemoveHandlers", Module_RemoveHandlers);
        }

        private void Module_RemoveHandlers(object sender, EventArgs e)
        {
            // Both removals pass the same event names and handlers that the constructor added.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(DataItem, "PropertyChanged", ValuePropertyChanged);
            WeakEventManager<IoCheckerModule, EventArgs>.RemoveHandler(Module, "RemoveHandlers", Module_RemoveHandlers);
        }

        public IoCheckerModule Module
        {
            get { return module; }
            set
            {
                module = value;
                OnPropertyChanged("Module");
            }
        }

        public DataItem DataItem
        {
            get { return dataItem; }
            set
            {
                dataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        public double DataValue
        {
            get { return dataValue; }
            set
            {
                dataValue = value;
                OnPropertyChanged("DataValue");
                OnPropertyChanged("DataValueString");
            }
        }

        public string DataValueString
        {
            get
            {
                // The format keeps at least one and at most three decimals, so 25 shows as "25.0"
                // and 3.125 as "3.125".
                return DataValue.ToString("0.0##", LanguageManager.Instance.CurrentUICulture);
            }
        }

        public void ValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value" && !lockUpdate)
                UpdateValue(true);
        }

        public void UpdateValue(bool logEvent)
        {
            lockUpdate = true;
            var data = DataItem.OriginalData;
            //BitArray is MSB up
            var bitArray = new BitArray(bitDataItems.Count);

            var index = 0;
            // Checks each bit and sets bitarray
            foreach (var dataItem in bitDataItems)
            {
                // A BitOffset of 13 gives byte 1, bit 5.
                var bitIndex = dataItem.BitOffset%8;
                var byteIndex = dataItem.BitOffset/8;

                // A bit whose byte lies past the end of OriginalData stays false, so it counts as
                // 0 in the result.
                if (data.Length > byteIndex)
                {
                    var value = data.GetBitData(byteIndex, bitIndex);
                    bitArray.Set(index, value);
                }

                index++;

            }

            // Bits set at positions 1, 2 and 3 give 14, and 14 * 100 / 32 = 43.75. An empty bit
            // list gives 0.
            DataValue = ((GetIntFromBitArray(bitArray)) * 100) / (double)CurrentMultiplier;
            lockUpdate = false;
        }

        /// <summary>
        /// Gets an Int from a BitArray (e.g. [0,1,1,1] = 14).
        /// Shall be lesser than 32 bits in length, since an Int is 32 bits
        /// </summary>
        /// <param name="bitArray">BitArray to get Int from</param>
        /// <returns>The Int calculated from BitArray</returns>
        private int GetIntFromBitArray(BitArray bitArray)
        {
            if (bitArray.Length > 32)
                throw new ArgumentException("Argument length shall be at most 32 bits.");

            // BitArray.CopyTo packs position 0 into the lowest bit of the int and leaves unused
            // high bits at zero.
            var array = new int[1];
            bitArray.CopyTo(array, 0);
            return array[0];
        }
    }
}
