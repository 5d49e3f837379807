namespace Velteza.UI.Common.ViewModels
{
    /// <summary>
    /// The UI framework's name for the common view-model base: property change notification and
    /// disposal come from <see cref="Velteza.Common.ViewModels.ViewModelBase"/>.
    /// </summary>
    public abstract class ViewModelBase : Velteza.Common.ViewModels.ViewModelBase
    {
    }
}
