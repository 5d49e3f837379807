/*
 * Declares a selector chain shaped like the category classifier, with next and sub links, but its
 * IsValid, Select and Handle take only the module.
 */
namespace Dorroro.Domain.TopologyUtils.SubmoduleSelection.Domain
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
