/*
 * Defines a chain of submodule selectors, where each one links to a next selector and a
 * sub-selector and offers a validity check, selection and handling for a module.
 */
using Dorroro.Domain;

namespace Dorroro.Core.Gsdml.SubmoduleSelection.Domain
{
    public interface ISubmoduleSelector
    {
        ISubmoduleSelector NextSelector { get; }
        ISubmoduleSelector SubSelector { get; }

        ISubmoduleSelector RegisterNextSelector(ISubmoduleSelector nextSelector);
        ISubmoduleSelector RegisterSubSelector(ISubmoduleSelector subSelector);

        bool IsValid(IModule module);
        void Select(IModule module);
        void Handle(IModule module);
    }
}
