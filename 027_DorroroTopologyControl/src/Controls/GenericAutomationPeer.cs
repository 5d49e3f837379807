using System.Windows;
using System.Windows.Automation.Peers;

namespace Dorroro.TopologyControl.Controls
{
    /// <summary>
    /// Shows a topology control to UI automation as a custom control under the class name it is
    /// given, else under the name of its type.
    /// </summary>
    public class GenericAutomationPeer : FrameworkElementAutomationPeer
    {
        private readonly string className;

        public GenericAutomationPeer(FrameworkElement owner) : this(owner, null)
        {
        }

        public GenericAutomationPeer(FrameworkElement owner, string className) : base(owner)
        {
            this.className = className;
        }

        protected override string GetClassNameCore()
        {
            return string.IsNullOrEmpty(className) ? Owner.GetType().Name : className;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
