/*
 * Runs a module through a chain of submodule selectors: Select asks each link's IsValid and calls
 * Handle on the first that accepts, then lets that link's sub-chain select as well. Both Register
 * methods return their argument so links can be appended by chaining calls.
 */
using Dorroro.Domain;

namespace Dorroro.Core.Gsdml.SubmoduleSelection.Domain
{
    public abstract class SubmoduleSelector : ISubmoduleSelector
    {
        protected SubmoduleSelector()
        {
        }

        public ISubmoduleSelector NextSelector { get; private set; }
        public ISubmoduleSelector SubSelector { get; private set; }

        public ISubmoduleSelector RegisterNextSelector(ISubmoduleSelector nextSelector)
        {
            NextSelector = nextSelector;
            return nextSelector;
        }

        public ISubmoduleSelector RegisterSubSelector(ISubmoduleSelector subSelector)
        {
            SubSelector = subSelector;
            return subSelector;
        }

        public void Select(IModule module)
        {
            if (IsValid(module)) {
                Handle(module);

                if (SubSelector != null)
                    SubSelector.Select(module);
            } else {
                // NextSelector is called without a null check, so each chain needs a final link
                // that accepts, such as EndSubmoduleSelector.
                NextSelector.Select(module);
            }
        } 

        public abstract bool IsValid(IModule module);
        public abstract void Handle(IModule module);
    }
}
