/*
 * An items control whose automation tree carries a settable class name. The control gives
 * ClassName to its peer, and that peer gives the same string to each item peer it creates, so all
 * its items report that name.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Dorroro.TopologyControl.Controls
{
    // Need a bit of help in identifying instances in UISpy, run this way!
    public class UiItemsControl : ItemsControl
    {

        /// <summary>
        /// Defaults to an empty string, so items report an empty class name unless this is set.
        /// </summary>
        public static readonly DependencyProperty ClassNameProperty = DependencyProperty.Register(
            "ClassName", typeof(string), typeof(UiItemsControl), new UIPropertyMetadata(string.Empty));

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // ClassName is read here and stored in the peer's read-only field, so a change made
            // after the peer is built does not reach it.
            return new UiItemsControlAutomationPeer(this, ClassName);
        }

        public string ClassName
        {
            get { return (string)GetValue(ClassNameProperty); }
            set { SetValue(ClassNameProperty, value); }
        }
    }

    public class UiItemsControlAutomationPeer : ItemsControlAutomationPeer
    {
        private readonly string className;
        public UiItemsControlAutomationPeer(ItemsControl owner, string className) : base(owner)
        {
            this.className = className;
        }

        /// <summary>
        /// Each item peer receives this peer as its parent together with the stored class name.
        /// </summary>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new UiItemAutomationPeer(item, this, className);
        }
    }
}
