namespace Dorroro.Gui.Common.ViewModels
{
    /// <summary>
    /// The product's name for the common view-model base of the UI framework.
    /// </summary>
    public abstract class ViewModelBase : Velteza.UI.Common.ViewModels.ViewModelBase
    {
    }
}
