using System.Windows;
using System.Windows.Automation.Peers;

namespace Dorroro.TopologyControl.Controls
{
    /// <summary>
    /// Automation peer of the topology's own controls, reporting the class name that the control
    /// gives, else the control's type name.
    /// </summary>
    public class GenericAutomationPeer : FrameworkElementAutomationPeer
    {
        private readonly string className;

        public GenericAutomationPeer(FrameworkElement owner)
            : this(owner, null)
        {
        }

        public GenericAutomationPeer(FrameworkElement owner, string className)
            : base(owner)
        {
            this.className = className;
        }

        /// <summary>
        /// Reported as Custom, so test tools tell the controls apart by their class name.
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetClassNameCore()
        {
            return className ?? Owner.GetType().Name;
        }
    }
}
