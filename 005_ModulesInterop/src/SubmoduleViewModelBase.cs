/*
 * A view model base that pairs one submodule with its owning IoCheckerModule. Both are fixed at
 * construction through private setters that raise change notifications. GetChannelData returns
 * null here, so derived view models that have channels override it.
 */
using System.Collections.Generic;
using Dorroro.Domain;
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop
{
    public class SubmoduleViewModelBase : ViewModelBase, ISubmoduleViewModel
    {
        private Submodule submodule;

        private IoCheckerModule module;

        public SubmoduleViewModelBase(IoCheckerModule module, Submodule submodule)
        {
            Submodule = submodule;
            Module = module;
        }

        public IoCheckerModule Module
        {
            get { return module; }
            private set
            {
                module = value; 
                OnPropertyChanged("Module");
            }
        }

        /// <summary>
        /// Gets the submodule.
        /// </summary>
        /// <value>The submodule.</value>
        public Submodule Submodule
        {
            get { return submodule; }
            private set
            {
                submodule = value;
                OnPropertyChanged("Submodule");
            }
        }

        /// <summary>
        /// Callers must handle null, which this base returns to mean no channel data.
        /// </summary>
        public virtual List<IChannelViewModel> GetChannelData()
        {
            return null;
        }
    }
}
