namespace Dorroro.Gui.Common.WpfControls.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A control that shows a notification text depending on its on/off state.
    /// </summary>
    public partial class NotificationControl : UserControl
    {
        /// <summary>
        /// False keeps the border thickness at 0; true draws a 1-pixel gray frame around the text
        /// and indicator.
        /// </summary>
        public static readonly DependencyProperty IsRectangleVisibleProperty = DependencyProperty.Register("IsRectangleVisible", typeof(bool), typeof(NotificationControl), new PropertyMetadata(false));
        /// <summary>
        /// Both texts default to null, which leaves the text block empty in whichever state has no
        /// text assigned.
        /// </summary>
        public static readonly DependencyProperty TextOnProperty = DependencyProperty.Register("TextOn", typeof(string), typeof(NotificationControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TextOffProperty = DependencyProperty.Register("TextOff", typeof(string), typeof(NotificationControl), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to off, so until State is set the control shows TextOff and a gray indicator;
        /// true switches the text to TextOn and the indicator to green.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(bool), typeof(NotificationControl), new PropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationControl"/> class.
        /// </summary>
        public NotificationControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the surrounding rectangle is visible around the text.
        /// </summary>
        public bool IsRectangleVisible
        {
            get { return (bool)this.GetValue(IsRectangleVisibleProperty); }
            set { this.SetValue(IsRectangleVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text of the control is On-State.
        /// </summary>
        public string TextOn
        {
            get { return (string)this.GetValue(TextOnProperty); }
            set { this.SetValue(TextOnProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text of the control in Off-State.
        /// </summary>
        public string TextOff
        {
            get { return (string)this.GetValue(TextOffProperty); }
            set { this.SetValue(TextOffProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is in On-State.
        /// </summary>
        public bool State
        {
            get { return (bool)this.GetValue(StateProperty); }
            set { this.SetValue(StateProperty, value); }
        }
    }
}
