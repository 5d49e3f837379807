using System.Windows.Controls;
using System.Windows.Media;

namespace ET200proModules
{
    using Dorroro.Domain;


    using Colors = System.Windows.Media.Colors;

    /// <summary>Represents a head module with an interface</summary>
    public partial class HeadModuleControl
    {
        #region ctor

        /// <summary>Minimal constructor which only connects the GUI elements.</summary>
        public HeadModuleControl()
        {
            // InitializeComponent must run first, because the ports, LEDs and labels declared in
            // XAML are null until it does.
            this.InitializeComponent();
        }

        #endregion
    }
}
