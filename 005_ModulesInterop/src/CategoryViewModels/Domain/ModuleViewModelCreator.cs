/*
 * Base of a chain of responsibility: Create asks IsValid and either lets this creator Handle the
 * module or passes it to NextCreator. RegisterNextCreator returns its argument, so calls can be
 * chained to append creators in order.
 */
namespace ModulesInterop.CategoryViewModels.Domain
{
    public abstract class ModuleViewModelCreator : IModuleViewModelCreator
    {
        public IModuleViewModelCreator NextCreator { get; private set; }

        public IModuleViewModelCreator RegisterNextCreator(IModuleViewModelCreator nextCreator)
        {
            this.NextCreator = nextCreator;
            return nextCreator;
        }

        public IModuleViewModel Create(IoCheckerModule module)
        {
            // The first creator along the chain whose IsValid accepts the module produces the
            // result; later creators are not consulted.
            if (this.IsValid(module))
            {
                return this.Handle(module);
            }

            return this.NextCreator.Create(module);
        }

        public abstract bool IsValid(IoCheckerModule module);

        public abstract IModuleViewModel Handle(IoCheckerModule module);
    }
}
