namespace ModulesInterop.ModuleTemplates.ASiModule.Views
{
    /// <summary>
    /// Dialog that moves an ASi slave from one address to another; its data context is the ASi
    /// module view model.
    /// </summary>
    public partial class SetAddressDialogView
    {
        public SetAddressDialogView()
        {
            InitializeComponent();
        }
    }
}
