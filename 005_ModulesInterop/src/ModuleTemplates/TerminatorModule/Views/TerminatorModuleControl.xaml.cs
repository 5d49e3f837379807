/*
 * Code-behind for a content control whose layout is defined in XAML. It adds two brush dependency
 * properties, DataBackground and DataForeground, which markup can bind or style. The constructor
 * only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ModulesInterop.ModuleTemplates.TerminatorModule.Views
{
    /// <summary>
    ///     Interaction logic for TerminatorModuleControl.xaml
    /// </summary>
    public partial class TerminatorModuleControl : ContentControl
    {
        public TerminatorModuleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is black with alpha 0, so it is fully transparent. This one brush instance
        /// is the default for every control of this type.
        /// </summary>
        public static readonly DependencyProperty DataBackgroundProperty = DependencyProperty.Register("DataBackground",
            typeof(SolidColorBrush),
            typeof(TerminatorModuleControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(0,0,0,0))));

        /// <summary>
        /// The default is white with alpha 0, so this is also transparent until it is set.
        /// </summary>
        public static readonly DependencyProperty DataForegroundProperty = DependencyProperty.Register("DataForeground",
            typeof(SolidColorBrush),
            typeof(TerminatorModuleControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(0,255,255,255))));

        /// <summary>
        /// The property is registered as SolidColorBrush, so SetValue accepts only that brush type,
        /// even though the wrapper is typed Brush.
        /// </summary>
        public Brush DataBackground
        {
            get { return (Brush)GetValue(DataBackgroundProperty); }
            set { SetValue(DataBackgroundProperty, value); }
        }

        public Brush DataForeground
        {
        get { return (Brush)GetValue(DataForegroundProperty); }
        set { SetValue(DataForegroundProperty, value); }
        }
    }
}
