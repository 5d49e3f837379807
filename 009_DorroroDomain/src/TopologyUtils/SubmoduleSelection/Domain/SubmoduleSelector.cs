/*
 * Base of a chain of submodule selectors. Select runs Handle on a module when IsValid accepts it
 * and then hands the module to SubSelector; otherwise it passes the module on to NextSelector. The
 * Register methods return their argument, so a chain can be built fluently.
 */
namespace Dorroro.Domain.TopologyUtils.SubmoduleSelection.Domain
{
    public abstract class SubmoduleSelector : ISubmoduleSelector
    {
        public ISubmoduleSelector NextSelector { get; private set; }
        public ISubmoduleSelector SubSelector { get; private set; }

        public abstract bool IsValid(IModule module);
        public abstract void Handle(IModule module);

        public ISubmoduleSelector RegisterNextSelector(ISubmoduleSelector nextSelector)
        {
            this.NextSelector = nextSelector;
            return nextSelector;
        }

        public ISubmoduleSelector RegisterSubSelector(ISubmoduleSelector subSelector)
        {
            this.SubSelector = subSelector;
            return subSelector;
        }

        public void Select(IModule module)
        {
            if (IsValid(module))
            {
                Handle(module);

                // The sub-selector runs after Handle, so it sees the module as Handle left it.
                if (SubSelector != null)
                {
                    SubSelector.Select(module);
                }
            }
            else
            {
                // There is no null check here, so every chain must end with a selector that
                // accepts every module, such as EndSubmoduleSelector.
                NextSelector.Select(module);
            }
        }
    }
}
