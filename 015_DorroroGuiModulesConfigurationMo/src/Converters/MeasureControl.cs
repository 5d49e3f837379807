/*
 * A DockPanel that copies its rendered size into a bindable Size dependency property, so bindings
 * can read its current width and height after each layout change.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.ConfigurationModule.Converters
{
    public class MeasureControl : DockPanel
    {
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(Size), typeof(MeasureControl));

        public Size Size
        {
            get { return (Size)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public MeasureControl()
        {
            // Size keeps its default empty value of 0 by 0 until the first layout pass raises
            // SizeChanged.
            WeakEventManager<MeasureControl, SizeChangedEventArgs>.AddHandler(this, "SizeChanged", (s, e) => Size = e.NewSize);
        }
    }
}
