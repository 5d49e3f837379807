/*
 * Contract for a link in a view-model creator chain, shaped like the classifier link: it has a
 * successor, registration, an IsValid test, and Create and Handle, which both return view models.
 */
namespace ModulesInterop.CategoryViewModels.Domain
{
    public interface IModuleViewModelCreator
    {
        IModuleViewModelCreator NextCreator { get; }
        IModuleViewModelCreator RegisterNextCreator(IModuleViewModelCreator nextCreator);
        bool IsValid(IoCheckerModule module);
        IModuleViewModel Create(IoCheckerModule module);
        IModuleViewModel Handle(IoCheckerModule module);
    }
}
