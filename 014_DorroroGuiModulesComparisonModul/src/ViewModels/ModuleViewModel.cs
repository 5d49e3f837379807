/*
 * Holds one pair of modules, one from the model side and one from the comparison side, and derives
 * a set of difference flags when constructed. Each check ORs its flag into Differences, so several
 * differences can be reported for the same pair. The flags are computed once and are not
 * recomputed if either module property is set later.
 */
using Dorroro.Domain;
using Velteza.Common.ViewModels;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    /// <summary>
    /// ViewModel for showing a comparison of two modules...
    /// </summary>
    public class ModuleViewModel : ViewModelBase
    {
        #region Fields

        private IModule modelModule;
        private IModule comparisonModule;
        /// <summary>
        /// Starts at the enum's default value; CompareModules only ever adds flags to it.
        /// </summary>
        private ModuleDifferenceTypeEnum differences;
        #endregion

        #region CTor

        /// <summary>
        /// Constructor. Compares two modules to check for differences...
        /// </summary>
        /// <param name="modelModule">Module 1</param>
        /// <param name="comparisonModule">Module 2</param>
        public ModuleViewModel(IModule modelModule, IModule comparisonModule)
        {
            this.ModelModule = modelModule;
            this.ComparisonModule = comparisonModule;

            // Runs only after both modules are assigned, because every check reads both sides.
            this.CompareModules();
        }

        #endregion

        #region Public

        /// <summary>
        /// Gets or sets ModelModule...
        /// </summary>
        public IModule ModelModule
        {
            get { return this.modelModule; }
            set
            {
                this.modelModule = value;
                this.OnPropertyChanged("ModelModule");
            }
        }

        /// <summary>
        /// Gets or sets ComparisonModule...
        /// </summary>
        public IModule ComparisonModule
        {
            get { return this.comparisonModule; }
            set
            {
                this.comparisonModule = value;
                this.OnPropertyChanged("ComparisonModule");
            }
        }

        /// <summary>
        /// Gets or sets Differences...
        /// </summary>
        public ModuleDifferenceTypeEnum Differences
        {
            get { return this.differences; }
            set
            {
                this.differences = value;
                this.OnPropertyChanged("Differences");
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Compares two modules...
        /// </summary>
        private void CompareModules()
        {
            // Each flag goes through the Differences property, so PropertyChanged fires once per
            // added flag. The empty checks do not stop the later checks, so an empty placeholder,
            // whose name is the empty-module text, can also get the name flag.
            if (this.ModelModule.IsEmpty)
            {
                this.Differences |= ModuleDifferenceTypeEnum.EmptyModel;
            }

            if (this.ComparisonModule.IsEmpty)
            {
                this.Differences |= ModuleDifferenceTypeEnum.EmptyComparison;
            }

            // The string equality operator compares ordinally, so names that differ only in case
            // count as different.
            if (this.ModelModule.ModuleName != this.ComparisonModule.ModuleName)
            {
                this.Differences |= ModuleDifferenceTypeEnum.DifferentName;
            }

            if (this.ModelModule.ModuleIdentNumber != this.ComparisonModule.ModuleIdentNumber)
            {
                this.Differences |= ModuleDifferenceTypeEnum.DifferentOrderNumber;
            }

            if (this.ModelModule.OrderNumber != this.ComparisonModule.OrderNumber)
            {
                this.Differences |= ModuleDifferenceTypeEnum.DifferentOrderNumber;
            }

            if (this.ModelModule.IMRecord.SoftwareRevision != this.ComparisonModule.IMRecord.SoftwareRevision)
            {
                this.Differences |= ModuleDifferenceTypeEnum.DifferentFwVersion;
            }
        }
        #endregion
    }
}
