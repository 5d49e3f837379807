/*
 * An item automation peer that reports every item as a Custom control type, with a class name
 * fixed at construction.
 */
using System.Windows.Automation.Peers;

namespace Dorroro.TopologyControl.Controls
{
    public class UiItemAutomationPeer: ItemAutomationPeer
    {
        /// <summary>
        /// Returned unchanged by GetClassNameCore; UiItemsControlAutomationPeer passes its owner's
        /// ClassName here.
        /// </summary>
        private readonly string className;
        public UiItemAutomationPeer(object item, ItemsControlAutomationPeer itemsControlAutomationPeer, string className)
            : base(item, itemsControlAutomationPeer)
        {
            this.className = className;
        }
         
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetClassNameCore()
        {
            return className;
        }
    }
}
