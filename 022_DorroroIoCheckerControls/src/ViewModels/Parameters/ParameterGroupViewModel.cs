using Dorroro.Domain;
using Velteza.Common.Base;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    /// <summary>
    /// Class ParameterGroupViewModel.
    /// Implements the <see cref="Velteza.Common.Base.BasicViewModel" />
    /// </summary>
    /// <seealso cref="Velteza.Common.Base.BasicViewModel" />
    public class ParameterGroupViewModel : BasicViewModel
    {
        /// <summary>
        /// Gets the parameter group.
        /// </summary>
        /// <value>The parameter group.</value>
        public string ParameterGroup { get; }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <value>The module.</value>
        public IModule Module { get; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public ObservableCollection<ParameterViewModel> Parameters { get;}

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterGroupViewModel"/> class.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="parameterGroup">The parameter group.</param>
        public ParameterGroupViewModel(IModule module, string parameterGroup) : base()
        {
            // The collection must exist before EnableCollectionSynchronization below registers it
            // with the binding system.
            Parameters = new ObservableCollection<ParameterViewModel>();
            ParameterGroup = parameterGroup;
            Module = module;
            // The lock field is initialized before the constructor body runs, so it is never null
            // here.
            BindingOperations.EnableCollectionSynchronization(Parameters, parametersLock);
        }

        /// <summary>
        /// The parametersLock
        /// </summary>
        private object parametersLock = new object();

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Each parameter is detached before the collection is emptied; once removed, the items
            // could no longer be reached to unhook their handlers.
            foreach (var parameter in Parameters)
            {
                parameter.Clear();
            }
            Parameters.Clear();
        }
    }
}
