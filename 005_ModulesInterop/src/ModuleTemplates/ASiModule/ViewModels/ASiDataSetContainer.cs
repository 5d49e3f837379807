using System;
using System.Collections.ObjectModel;
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop.ModuleTemplates.ASiModule.ViewModels
{
    /// <summary>
    /// Contains an array of input and output
    /// </summary>
    public class ASiDataSetContainer : ViewModelBase
    {
        bool isSlaveActive;

        bool isAbSlave;

        /// <summary>
        /// Initializes a new instance of the <see cref="ASiDataSetContainer" /> class.
        /// </summary>
        public ASiDataSetContainer()
        {
            InputDataContainers = new ObservableCollection<ASiDataContainer>();
            OutputDataContainers = new ObservableCollection<ASiDataContainer>();
            IsSlaveActive = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ASiDataSetContainer" /> class.
        /// </summary>
        /// <param name="dataIndex">Index of the data.</param>
        public ASiDataSetContainer(int dataIndex)
        {
            // Indexes 0..31 get suffix A and 32..63 get suffix B. For example, 5 gives "5(A)" and
            // 37 gives "5B". Only A is parenthesised.
            var offsetMaster = dataIndex / 32;
            InputDataContainers = new ObservableCollection<ASiDataContainer>();
            OutputDataContainers = new ObservableCollection<ASiDataContainer>();
            DataIndex = dataIndex;
            // New slaves start inactive until a slave-info record marks them active.
            IsSlaveActive = false;
            IsAbSlave = true;

            Address = (dataIndex % 32).ToString();

            if (offsetMaster == 0)
            {
                Address += "(" + Convert.ToChar(65 + offsetMaster) + ")";
            }

            else
            {
                Address += Convert.ToChar(65 + offsetMaster);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is slave activated.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is slave activated; otherwise, <c>false</c>.
        /// </value>
        public bool IsSlaveActive
        {
            get => isSlaveActive;
            set
            {
                isSlaveActive = value;
                OnPropertyChanged("IsSlaveActive");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a ab slave.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is a ab slave; otherwise, <c>false</c>.
        /// </value>
        public bool IsAbSlave
        {
            get => isAbSlave;
            set
            {
                isAbSlave = value;
                OnPropertyChanged("IsAbSlave");
            }
        }

        /// <summary>
        /// Gets or sets the index of the data.
        /// </summary>
        /// <value>The index of the data.</value>
        public int DataIndex { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public string Address { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty => InputDataContainers.Count < 2;

        /// <summary>
        /// Gets or sets the input data containers.
        /// </summary>
        /// <value>
        /// The input data containers.
        /// </value>
        public ObservableCollection<ASiDataContainer> InputDataContainers { get; set; }

        /// <summary>
        /// Gets or sets the output data containers.
        /// </summary>
        /// <value>
        /// The output data containers.
        /// </value>
        public ObservableCollection<ASiDataContainer> OutputDataContainers { get; set; }

        /// <summary>
        /// Adds the input data.
        /// </summary>
        /// <param name="data">The data.</param>
        public void AddInputData(ASiDataContainer data)
        {
            // Sets the address and absolute index on both bits, so the pair must already hold two
            // bits or this throws.
            data.SetAddress(Address);
            data.SetAbsoluteDataIndex(DataIndex);
            InputDataContainers.Add(data);
        }

        /// <summary>
        /// Adds the output data.
        /// </summary>
        /// <param name="data">The data.</param>
        public void AddOutputData(ASiDataContainer data)
        {
            data.SetAddress(Address);
            data.SetAbsoluteDataIndex(DataIndex);
            OutputDataContainers.Add(data);
        }

        /// <summary>
        /// Gets the bit.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>List with all Rows</returns>
        public ASiDataViewModel GetBit(int index)
        {
            // The first match wins, and inputs are searched before outputs. Input and output bits
            // share AbsoluteDataIndex values, so GetBit resolves the input bit for a shared index.
            ASiDataViewModel foundRow = null;
            var found = false;
            foreach (var row in InputDataContainers)
            {
                if (found)
                {
                    continue;
                }

                if (row.LeftBit.AbsoluteDataIndex == index)
                {
                    foundRow = row.LeftBit;
                    found = true;
                }

                if (row.RightBit.AbsoluteDataIndex == index)
                {
                    foundRow = row.RightBit;
                    found = true;
                }
            }

            foreach (var row in OutputDataContainers)
            {
                if (found)
                {
                    continue;
                }

                if (row.LeftBit.AbsoluteDataIndex == index)
                {
                    foundRow = row.LeftBit;
                    found = true;
                }

                if (row.RightBit.AbsoluteDataIndex == index)
                {
                    foundRow = row.RightBit;
                    found = true;
                }
            }

            return foundRow;
        }
    }
}
