/*
 * Chain-link contract for module views. GetView and CreateView both return a view, IsValid tests a
 * module, and NextCreator holds the successor.
 */
namespace ModulesInterop.ViewCreators.Domain
{
    public interface IModuleViewCreator
    {
        IModuleViewCreator NextCreator { get; }
        IModuleViewCreator RegisterNextCreator(IModuleViewCreator nextCreator);
        IModuleView GetView(IoCheckerModule module);
        bool IsValid(IoCheckerModule module);
        IModuleView CreateView(IoCheckerModule module);
    }
}
