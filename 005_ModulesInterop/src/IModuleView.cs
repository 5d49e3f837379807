/*
 * Minimal module view contract: only a settable DataContext, through which a view model is
 * attached.
 */
namespace ModulesInterop
{
    public interface IModuleView
    {
        object DataContext { get; set; }
    }
}
