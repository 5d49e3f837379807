using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop.ModuleTemplates.DigitalModule.ViewModels
{
    /// <summary>
    /// Bits of a module grouped into octets as the formatter says; a change between input and
    /// output starts a new octet.
    /// </summary>
    public class DigitalDataOctets : ViewModelBase
    {
        private readonly IDataOctetFormatter formatter;

        public DigitalDataOctets(IDataOctetFormatter formatter)
        {
            this.formatter = formatter;
            Octets = new ObservableCollection<DigitalDataOctet>();
        }

        public ObservableCollection<DigitalDataOctet> Octets { get; private set; }

        /// <summary>
        /// All bits in the order they were added.
        /// </summary>
        public IEnumerable<DigitalDataViewModel> AllBits => Octets.SelectMany(p => p.Bits);

        public int OutputCount => AllBits.Count(p => p.IsOutput);

        public void Add(DigitalDataViewModel bit)
        {
            var last = Octets.LastOrDefault();
            if (last == null || last.Bits.Count >= formatter.CurrentOctetSize || last.Bits[0].IsOutput != bit.IsOutput)
            {
                var label = formatter.IsIndexed ? formatter.CurrentOctetLabel + Octets.Count : formatter.CurrentOctetLabel;
                last = new DigitalDataOctet(label);
                Octets.Add(last);
            }

            last.Bits.Add(bit);
            OnPropertyChanged("AllBits");
        }

        public void AddRange(IEnumerable<DigitalDataViewModel> bits)
        {
            foreach (var bit in bits)
            {
                Add(bit);
            }
        }
    }

    /// <summary>
    /// One octet of bits with its label.
    /// </summary>
    public class DigitalDataOctet
    {
        public DigitalDataOctet(string label)
        {
            Label = label;
            Bits = new ObservableCollection<DigitalDataViewModel>();
        }

        public string Label { get; private set; }

        public ObservableCollection<DigitalDataViewModel> Bits { get; private set; }
    }
}
