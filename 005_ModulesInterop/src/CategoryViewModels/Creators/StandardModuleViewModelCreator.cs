/*
 * Chain creator for a single module category. It builds T through its parameterless constructor
 * and sets Module and ModuleCategory from the module. The instance is cached and handed to later
 * modules of the same category until one of them sets ResetViewModels.
 */
using ModulesInterop.CategoryViewModels.Domain;

namespace ModulesInterop.CategoryViewModels.Creators
{
    public class StandardModuleViewModelCreator<T> : ModuleViewModelCreator
        where T : ModuleViewModelBase, IModuleViewModel, new()
    {
        private IModuleViewModel viewModel;

        private IoCheckerModuleCategory category;

        public StandardModuleViewModelCreator(IoCheckerModuleCategory category)
        {
            this.category = category;
        }

        public override bool IsValid(IoCheckerModule module)
        {
            return this.category.Equals(module.Category);
        }

        public override IModuleViewModel Handle(IoCheckerModule module)
        {
            if (this.viewModel == null || module.ResetViewModels)
            {
                // Object initializer runs after T's constructor, so T must not depend on Module
                // being set inside its constructor.
                this.viewModel = new T { Module = module, ModuleCategory = module.Category };
            }
            
            return this.viewModel;
        }
    }
}
