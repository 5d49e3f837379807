/*
 * Last link of the creator chain: it reuses StandardModuleViewModelCreator's cached construction
 * of T but accepts every module, so Create never passes on from here to a NextCreator.
 */
using ModulesInterop.CategoryViewModels.Domain;
using ModulesInterop.ModuleTemplates.UnknownModule.ViewModels;

namespace ModulesInterop.CategoryViewModels.Creators
{
    public class EndModuleViewModelCreator<T> : StandardModuleViewModelCreator<T>
        where T : ModuleViewModelBase, IModuleViewModel, new()
    {
        public EndModuleViewModelCreator(IoCheckerModuleCategory category) : base(category)
        {
        }

        public override bool IsValid(IoCheckerModule module)
        {
            return true;
        }
    }
}
