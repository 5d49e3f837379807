using Dorroro.Domain;
using Velteza.Common.Base;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    /// <summary>
    /// Class ParameterDataGridViewModel.
    /// Implements the <see cref="BasicViewModel" />
    /// Implements the <see cref="IParameterDataGridViewModel" />
    /// </summary>
    /// <seealso cref="BasicViewModel" />
    /// <seealso cref="IParameterDataGridViewModel" />
    public class ParameterDataGridViewModel : BasicViewModel, IParameterDataGridViewModel
    {
        /// <summary>
        /// The name
        /// </summary>
        private string name;

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public ObservableCollection<ParameterViewModel> Parameters { get;}

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets the total parameters.
        /// </summary>
        /// <value>The total parameters.</value>
        public int TotalParameters
        { 
            get 
            {
                return Parameters.Count;
            }
        }

        /// <summary>
        /// The is expanded
        /// </summary>
        private bool isExpanded;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <value>The module.</value>
        public IModule Module { get; internal set; }

        /// <summary>
        /// The parametersLock
        /// </summary>
        private readonly object parametersLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterDataGridViewModel"/> class.
        /// </summary>
        public ParameterDataGridViewModel()
            : base()
        {
            // The collection is created once and never replaced, so bindings to Parameters stay
            // attached for the lifetime of this instance.
            Parameters = new ObservableCollection<ParameterViewModel>();
            // Lets the collection be changed from a non-UI thread while WPF views are bound to it;
            // every access is synchronized on parametersLock.
            BindingOperations.EnableCollectionSynchronization(Parameters, parametersLock);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Only detaches each parameter from its model; the items stay in the collection, so
            // TotalParameters is unchanged after this call.
            foreach (var parameter in Parameters)
            {
                parameter.Clear();
            }
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ClearSelection(DataGridCellInfo? dataGridCellInfo)
        {
        }
    }
}
