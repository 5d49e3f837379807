using System.Collections.ObjectModel;
using System.Linq;

namespace ModulesInterop.ModuleTemplates.AnalogModule.ViewModels
{
    /// <summary>
    /// Input/output pairs of analog channels, in rows of a fixed number of pairs.
    /// </summary>
    public class AnalogDataCustomContainers
    {
        private readonly int size;
        private readonly bool isHorizontal;

        public AnalogDataCustomContainers(int size, bool isHorizontal)
        {
            this.size = size;
            this.isHorizontal = isHorizontal;
            Rows = new ObservableCollection<ObservableCollection<AnalogDataPair>>();
        }

        public ObservableCollection<ObservableCollection<AnalogDataPair>> Rows { get; private set; }

        /// <summary>
        /// Adds a pair; a full row starts a new one.
        /// </summary>
        public void Add(AnalogDataViewModel input, AnalogDataViewModel output)
        {
            input.IsHorizontal = isHorizontal;
            output.IsHorizontal = isHorizontal;
            var row = Rows.LastOrDefault();
            if (row == null || row.Count >= size)
            {
                row = new ObservableCollection<AnalogDataPair>();
                Rows.Add(row);
            }

            row.Add(new AnalogDataPair(input, output));
        }

        /// <summary>
        /// The input or output of a pair whose absolute index equals index, or null.
        /// </summary>
        public IChannelViewModel FindPair(int index)
        {
            foreach (var pair in Rows.SelectMany(p => p))
            {
                if (pair.Input.AbsoluteDataIndex == index)
                {
                    return pair.Input;
                }

                if (pair.Output.AbsoluteDataIndex == index)
                {
                    return pair.Output;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// An analog input with the output that drives it.
    /// </summary>
    public class AnalogDataPair
    {
        public AnalogDataPair(AnalogDataViewModel input, AnalogDataViewModel output)
        {
            Input = input;
            Output = output;
        }

        public AnalogDataViewModel Input { get; private set; }

        public AnalogDataViewModel Output { get; private set; }
    }
}
