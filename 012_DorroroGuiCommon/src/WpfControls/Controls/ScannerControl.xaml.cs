namespace Dorroro.Gui.Common.WpfControls.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Dorroro.Domain;

    /// <summary>
    /// A control to indicate the scanning state of the application.
    /// </summary>
    public partial class ScannerControl : UserControl
    {
        /// <summary>
        /// Defaults to Idle, the same default as CurrentState, so both start out equal.
        /// </summary>
        public static readonly DependencyProperty OnStateProperty = DependencyProperty.Register("OnState", typeof(DorroroState), typeof(ScannerControl), new PropertyMetadata(DorroroState.Idle));
        /// <summary>
        /// Starts at Idle. The XAML binds the indicator's tooltip to this value, so hovering over
        /// the indicator shows the current state.
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.Register("CurrentState", typeof(DorroroState), typeof(ScannerControl), new PropertyMetadata(DorroroState.Idle));

        /// <summary>
        /// Initializes a new instance of the <see cref="ScannerControl"/> class.
        /// </summary>
        public ScannerControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the state of the Dorroro application in which the control is shown as on.
        /// </summary>
        public DorroroState OnState
        {
            get { return (DorroroState)this.GetValue(OnStateProperty); }
            set { this.SetValue(OnStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value the current state of the Dorroro application.
        /// </summary>
        public DorroroState CurrentState
        {
            get { return (DorroroState)this.GetValue(CurrentStateProperty); }
            set { this.SetValue(CurrentStateProperty, value); }
        }
    }
}
