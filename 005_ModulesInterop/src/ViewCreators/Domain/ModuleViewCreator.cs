/*
 * Base link of a view-creator chain: GetView builds the view if IsValid accepts the module and
 * otherwise defers to NextCreator, so the last link must accept. RegisterNextCreator returns its
 * argument so registrations can be chained.
 */
namespace ModulesInterop.ViewCreators.Domain
{
  public abstract class ModuleViewCreator : IModuleViewCreator
  {
    public IModuleViewCreator NextCreator { get; private set; }

    public IModuleViewCreator RegisterNextCreator(IModuleViewCreator nextCreator)
    {
      this.NextCreator = nextCreator;

      return nextCreator;
    }

    public IModuleView GetView(IoCheckerModule module)
    {
      if (this.IsValid(module))
      {
        return this.CreateView(module);
      }

      return this.NextCreator.GetView(module);
    }

    public abstract IModuleView CreateView(IoCheckerModule module);

    public abstract bool IsValid(IoCheckerModule module);
  }
}
